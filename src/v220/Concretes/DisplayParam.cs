/*
 * Display block naming only decimalMark, as a string.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v220.Concretes
{
    public class DisplayParam : ConcreteBase
    {
        public string decimalMark { get; set; }
    }
}
