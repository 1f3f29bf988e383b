/*
 * Where to reach an instrument and its firmware; IsIpBased is true only when DeviceIp parses as an
 * IP address, so null or a port name gives false.
 */
using System.Net;

namespace ApexZDriver.Communication.Concretes
{
    public class AutoDiscoverResponse
    {
        public string DeviceIp { get; set; }

        public int Port { get; set; }

        public bool IsIpBased => IPAddress.TryParse(DeviceIp, out _);

        public AutoDiscoveryFirmware Firmware { get; set; }
    }
}
