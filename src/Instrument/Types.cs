/*
 * Instrument config families; Unknown sits at 65535, apart from 0 and 1.
 */
namespace ApexZDriver.Instrument
{
    public enum ApexConfigType
    {
        ApexZ3Standard,
        ApexZ50Standard,
        Unknown = ushort.MaxValue,
    }
}
