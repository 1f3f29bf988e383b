/*
 * Empty marker for settings classes; the v200 and v210 InstrumentSettings implement it.
 */
namespace ApexZDriver.Communication
{
    public interface IInstrumentSettingsBase
    {
    }
}
