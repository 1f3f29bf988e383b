/*
 * Recipe naming only outputParam, of the v200 output type; the v230 Recipe extends it.
 */
using ApexZDriver.Communication.Concretes;
using ApexZDriver.v200.Concretes;

namespace ApexZDriver.v210.Concretes
{
    public class Recipe : ConcreteBase
    {
        public InstrumentSettingsOutputParam outputParam { get; set; }
    }
}
