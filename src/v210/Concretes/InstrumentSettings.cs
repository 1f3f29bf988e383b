/*
 * Settings for the v210 line naming only the authentication block; everything else stays extension
 * data.
 */
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v210.Concretes
{
    public class InstrumentSettings : ConcreteBase, IInstrumentSettingsBase
    {
        public AuthenticationParam authenticationParam { get; set; }
    }
}
