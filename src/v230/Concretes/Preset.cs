/*
 * Types only the environmental alarm, as v200's AlarmParam; the remaining fields stay in extension
 * data.
 */
using ApexZDriver.Communication.Concretes;
using ApexZDriver.v200.Concretes;

namespace ApexZDriver.v230.Concretes
{
    public class Preset : ConcreteBase
    {
        public AlarmParam environmentalAlarmParam { get; set; }
    }
}
