/*
 * Config shape for the v101 line: Rooms and Recipes are typed, while Locations and Users stay raw
 * JObject so their fields pass through untouched.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication;
using Newtonsoft.Json.Linq;

namespace ApexZDriver.v101.Concretes
{
    public class InstrumentConfig : InstrumentConfigBase
    {
        public ObservableCollection<Room> Rooms { get; set; }

        public ObservableCollection<Recipe> Recipes { get; set; }

        public ObservableCollection<JObject> Locations { get; set; }

        public ObservableCollection<JObject> Users { get; set; }
    }
}
