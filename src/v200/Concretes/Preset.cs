/*
 * A preset naming only its sample block; other fields ride through extension data.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class Preset : ConcreteBase
    {
        public SampleParam sampleParam { get; set; }
    }
}
