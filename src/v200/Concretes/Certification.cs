/*
 * A certification entry: name, number, location ints, a type string and four parameter blocks,
 * each a ConcreteBase type that keeps unnamed fields.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class Certification : ConcreteBase
    {
        public string name { get; set; }

        public int certificationNumber { get; set; }

        public ObservableCollection<int> locations { get; set; }

        public string certificationType { get; set; }

        public RoomParam roomParam { get; set; }

        public SampleParam sampleParam { get; set; }

        public AlarmParam alarmParam { get; set; }

        public ChannelParam channelParam { get; set; }

        /// <summary>
        /// Sets only name, number and an empty locations list, so callers can Add at once;
        /// certificationType and all four param blocks stay null until set.
        /// </summary>
        public static Certification CreateNewEmptyCertification(string name, int certificationNumber)
        {
            return new Certification { name = name, certificationNumber = certificationNumber, locations = new ObservableCollection<int>() };
        }
    }
}
