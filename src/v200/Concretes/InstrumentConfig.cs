/*
 * Full configuration for the v200 line: settings plus the groups, presets, certifications,
 * locations, recipes and users lists.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication;
using Newtonsoft.Json;

namespace ApexZDriver.v200.Concretes
{
    public class InstrumentConfig : InstrumentConfigBase, IInstrumentConfigWithName
    {
        /// <summary>
        /// JsonIgnore keeps ConfigName out of both reading and writing, so after a load it is null
        /// until code sets it.
        /// </summary>
        [JsonIgnore]
        public string ConfigName { get; set; }

        public InstrumentSettings Settings { get; set; }

        public ObservableCollection<Group> Groups { get; set; }

        public ObservableCollection<Preset> Presets { get; set; }

        public ObservableCollection<Certification> Certifications { get; set; }

        public ObservableCollection<Location> Locations { get; set; }

        public ObservableCollection<Recipe> Recipes { get; set; }

        public ObservableCollection<User> Users { get; set; }
    }
}
