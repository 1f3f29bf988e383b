/*
 * Settings for the v200 line with the zero count block typed and every other field kept raw.
 */
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class InstrumentSettings : ConcreteBase, IInstrumentSettingsBase
    {
        public ZeroCountParam zeroCountParam { get; set; }
    }
}
