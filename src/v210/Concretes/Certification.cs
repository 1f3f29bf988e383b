/*
 * Certification naming only its output param, which uses the v200 output type.
 */
using ApexZDriver.Communication.Concretes;
using ApexZDriver.v200.Concretes;

namespace ApexZDriver.v210.Concretes
{
    public class Certification : ConcreteBase
    {
        public InstrumentSettingsOutputParam outputParam { get; set; }
    }
}
