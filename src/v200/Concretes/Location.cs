/*
 * A numbered location with the int lists groups and presets; Group and Recipe hold location int
 * lists in turn.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class Location : ConcreteBase
    {
        public int locationNumber { get; set; }

        public ObservableCollection<int> groups { get; set; }

        public ObservableCollection<int> presets { get; set; }
    }
}
