/*
 * Block with no named fields; its JSON is kept whole as extension data.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v210.Concretes
{
    public class PasswordInvalid : ConcreteBase
    {
    }
}
