/*
 * A named, numbered recipe with location ints and its own manual presets.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class Recipe : ConcreteBase
    {
        public string name { get; set; }

        public int recipeNumber { get; set; }

        public ObservableCollection<int> locations { get; set; }

        public ObservableCollection<ManualPreset> manualPresets { get; set; }

        /// <summary>
        /// Null lists are swapped for empty ones, so neither collection is null afterwards; lists
        /// passed in are stored as the same objects, so the caller's later changes show in the
        /// recipe.
        /// </summary>
        public static Recipe CreateNewEmptyRecipe(string name, int recipeNumber, ObservableCollection<int> locations, ObservableCollection<ManualPreset> manualPresets)
        {
            return new Recipe
            {
                name = name,
                recipeNumber = recipeNumber,
                locations = locations ?? new ObservableCollection<int>(),
                manualPresets = manualPresets ?? new ObservableCollection<ManualPreset>()
            };
        }
    }
}
