/*
 * Identifying block of a configuration; the example prints Model and Version after reading a saved
 * file back, and unnamed fields survive through ConcreteBase.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.Communication
{
    public class Validation : ConcreteBase
    {
        public string Model { get; set; }

        public string Version { get; set; }

        public ObservableCollection<string> ChannelLabels { get; set; }

        public double FlowRate { get; set; }
    }
}
