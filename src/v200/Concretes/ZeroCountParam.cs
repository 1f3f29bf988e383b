/*
 * Zero count block naming only mode, as a string.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class ZeroCountParam : ConcreteBase
    {
        public string mode { get; set; }
    }
}
