/*
 * Configuration for the v230 line: settings plus presets, recipes, certifications and user groups.
 * Recipe here is the v230 class from this namespace, which wins over the v210 Recipe brought in by
 * the using directive.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication;
using ApexZDriver.v210.Concretes;
using Newtonsoft.Json;

namespace ApexZDriver.v230.Concretes
{
    public class InstrumentConfig : InstrumentConfigBase, IInstrumentConfigWithName
    {
        /// <summary>
        /// JsonIgnore means ConfigName never comes from or goes to the JSON.
        /// </summary>
        [JsonIgnore]
        public string ConfigName { get; set; }

        public InstrumentSettings Settings { get; set; }

        public ObservableCollection<Preset> Presets { get; set; }

        public ObservableCollection<Recipe> Recipes { get; set; }

        public ObservableCollection<Certification> Certifications { get; set; }

        public ObservableCollection<UserGroup> UserGroups { get; set; }
    }
}
