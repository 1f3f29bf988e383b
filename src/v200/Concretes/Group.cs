/*
 * A named, numbered group holding a list of location ints.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class Group : ConcreteBase
    {
        public string Name { get; set; }

        public int GroupNumber { get; set; }

        public ObservableCollection<int> Locations { get; set; }

        /// <summary>
        /// Starts Locations as an empty list, never null, so members can be added right away.
        /// </summary>
        public static Group CreateNewEmptyGroup(string name, int groupNumber)
        {
            return new Group { Name = name, GroupNumber = groupNumber, Locations = new ObservableCollection<int>() };
        }
    }
}
