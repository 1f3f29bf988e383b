/*
 * Parameters for one export format, naming only dataFormat; other fields stay as extension data.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class ExportParams : ConcreteBase
    {
        public string dataFormat { get; set; }
    }
}
