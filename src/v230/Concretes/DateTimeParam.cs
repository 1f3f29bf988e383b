/*
 * Types the NTP fields of the date-time parameters; the other fields are held in ConcreteBase's
 * extension data.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v230.Concretes
{
    public class DateTimeParam : ConcreteBase
    {
        public bool ntpEnable { get; set; }

        public string ntpServer { get; set; }

        public int ntpDriftAllowed { get; set; }

        public int ntpPollInterval { get; set; }
    }
}
