/*
 * Alarm block with no named fields; its factory returns a plain new instance with nothing set.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class AlarmParam : ConcreteBase
    {
        public static AlarmParam CreateDefaultEnvironmentalAlarmParam()
        {
            return new AlarmParam();
        }
    }
}
