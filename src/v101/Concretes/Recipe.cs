/*
 * Recipe for the v101 line with a name, a type string and a list of location ints; the three param
 * blocks stay raw JObject, so their contents are kept without a typed model.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;
using Newtonsoft.Json.Linq;

namespace ApexZDriver.v101.Concretes
{
    public class Recipe : ConcreteBase
    {
        public string name { get; set; }

        public string recipeType { get; set; }

        public ObservableCollection<int> locations { get; set; }

        public JObject sampleParam { get; set; }

        public JObject particleParam { get; set; }

        public JObject roomParam { get; set; }
    }
}
