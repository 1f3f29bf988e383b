/*
 * Extends the v220 settings with date time, audit trail and network printer blocks.
 */
namespace ApexZDriver.v230.Concretes
{
    public class InstrumentSettings : ApexZDriver.v220.Concretes.InstrumentSettings
    {
        public DateTimeParam dateTimeParam { get; set; }

        public AuditTrailParam auditTrailParam { get; set; }

        public NetworkPrinterParam networkPrinterParam { get; set; }
    }
}
