using System.Collections.ObjectModel;
using ApexZDriver.Communication;

namespace ApexZDriver.v101.Concretes
{
    public class InstrumentConfig : InstrumentConfigBase
    {
        public ObservableCollection<Room> Rooms { get; set; }

        public ObservableCollection<Recipe> Recipes { get; set; }
    }
}
