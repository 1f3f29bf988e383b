/*
 * Types only the display and output parameters; every other settings field is held in
 * ConcreteBase's extension data.
 */
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.v200.Concretes;

namespace ApexZDriver.v220.Concretes
{
    public class InstrumentSettings : ConcreteBase, IInstrumentSettingsBase
    {
        public DisplayParam displayParam { get; set; }

        public InstrumentSettingsOutputParam outputParam { get; set; }
    }
}
