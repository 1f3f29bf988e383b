/*
 * A named room with its Locations as a list of ints, plus any unnamed JSON fields.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v101.Concretes
{
    public class Room : ConcreteBase
    {
        public string Name { get; set; }

        public ObservableCollection<int> Locations { get; set; }
    }
}
