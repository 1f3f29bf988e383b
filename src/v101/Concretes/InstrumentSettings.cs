/*
 * Settings with no named fields; every JSON field lands in ConcreteBase's extension data.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v101.Concretes
{
    public class InstrumentSettings : ConcreteBase
    {
    }
}
