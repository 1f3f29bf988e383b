/*
 * A preset bound to one location number and preset number, carrying its own sample, alarm and
 * channel blocks.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class ManualPreset : ConcreteBase
    {
        public int locationNumber { get; set; }

        public int presetNumber { get; set; }

        public SampleParam sampleParam { get; set; }

        public AlarmParam alarmParam { get; set; }

        public ChannelParam channelParam { get; set; }
    }
}
