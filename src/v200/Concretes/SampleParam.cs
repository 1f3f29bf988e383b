/*
 * Sample block whose one named field is the int sampleTime.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class SampleParam : ConcreteBase
    {
        public int sampleTime { get; set; }
    }
}
