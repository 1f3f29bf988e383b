/*
 * Any configuration carrying a Validation block; InstrumentConfigBase implements it.
 */
namespace ApexZDriver.Communication
{
    public interface IInstrumentConfigBase
    {
        Validation Validation { get; }
    }
}
