/*
 * Extends the v210 recipe with a manualPresets list.
 */
using System.Collections.ObjectModel;

namespace ApexZDriver.v230.Concretes
{
    public class Recipe : ApexZDriver.v210.Concretes.Recipe
    {
        public ObservableCollection<ManualPreset> manualPresets { get; set; }
    }
}
