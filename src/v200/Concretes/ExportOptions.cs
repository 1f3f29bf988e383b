/*
 * Export switch plus separate CSV and PDF parameter blocks; the output param factories set only
 * enable.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class ExportOptions : ConcreteBase
    {
        public bool enable { get; set; }

        public ExportParams csvParams { get; set; }

        public ExportParams pdfParams { get; set; }
    }
}
