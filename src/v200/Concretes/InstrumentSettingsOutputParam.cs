/*
 * Output settings: msd and cifs export options, CSV and PDF format options and print options, with
 * a factory for defaults.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    public class InstrumentSettingsOutputParam : ConcreteBase
    {
        public ExportOptions msdOptions { get; set; }

        public ExportOptions cifsOptions { get; set; }

        public CsvFormatOptions csvFormatOptions { get; set; }

        public PdfFormatOptions pdfFormatOptions { get; set; }

        public PrintOptions printOptions { get; set; }

        /// <summary>
        /// Sets only the two export switches and the print options; both format options and each
        /// export's csvParams and pdfParams stay null. CreateDefault(true, false, true, false)
        /// gives msd on, cifs off, printing on and printBatch false.
        /// </summary>
        public static InstrumentSettingsOutputParam CreateDefault(bool msdEnable, bool cifsEnable, bool printEnable, bool printBatch)
        {
            return new InstrumentSettingsOutputParam
            {
                msdOptions = new ExportOptions { enable = msdEnable },
                cifsOptions = new ExportOptions { enable = cifsEnable },
                printOptions = new PrintOptions { enable = printEnable, printBatch = printBatch }
            };
        }
    }
}
