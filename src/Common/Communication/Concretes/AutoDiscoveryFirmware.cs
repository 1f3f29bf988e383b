/*
 * Firmware description carried in AutoDiscoverResponse; the example program prints Mean.
 */
namespace ApexZDriver.Communication.Concretes
{
    public class AutoDiscoveryFirmware
    {
        public string Mean { get; set; }
    }
}
