/*
 * Audit trail block with no named fields; CreateDefault returns an empty instance.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v230.Concretes
{
    public class AuditTrailParam : ConcreteBase
    {
        public static AuditTrailParam CreateDefault()
        {
            return new AuditTrailParam();
        }
    }
}
