/*
 * Declares no properties; each field of its JSON object is held in ConcreteBase's extension data.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v220.Concretes
{
    public class DataTag : ConcreteBase
    {
    }
}
