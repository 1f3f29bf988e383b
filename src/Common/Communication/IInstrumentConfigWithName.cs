/*
 * A configuration with a ConfigName, which the v200 and v230 configs keep out of JSON.
 */
namespace ApexZDriver.Communication
{
    public interface IInstrumentConfigWithName
    {
        string ConfigName { get; set; }
    }
}
