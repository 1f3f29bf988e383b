/*
 * Print switch, an optional batch flag and a list of data tags; printBatch is nullable, so unset
 * stays distinct from false.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class PrintOptions : ConcreteBase
    {
        public bool enable { get; set; }

        public bool? printBatch { get; set; }

        public ObservableCollection<PrintOptionsDataTag> printDataTags { get; set; }
    }
}
