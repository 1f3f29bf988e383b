/*
 * Output settings type for the v230 line that reuses the v200 fields and adds a factory filling
 * the format options too.
 */
using System.Collections.ObjectModel;
using ApexZDriver.v200.Concretes;

namespace ApexZDriver.v230.Concretes
{
    public class InstrumentSettingsOutputParam : ApexZDriver.v200.Concretes.InstrumentSettingsOutputParam
    {
        /// <summary>
        /// Overloads the inherited factory: CSV gets cumulative true, PDF false, both normalized
        /// false; print gets an empty printDataTags list with enable false and printBatch null.
        /// CreateDefault(true, true, false, ".") enables msd and disables cifs.
        /// </summary>
        public static InstrumentSettingsOutputParam CreateDefault(bool msdEnable, bool isNewOutput, bool cifsEnable, string decimalMark)
        {
            return new InstrumentSettingsOutputParam
            {
                msdOptions = new ExportOptions { enable = msdEnable },
                cifsOptions = new ExportOptions { enable = cifsEnable },
                csvFormatOptions = CsvFormatOptions.CreateDefault(isNewOutput, false, true, decimalMark),
                pdfFormatOptions = PdfFormatOptions.CreateDefault(isNewOutput, false, false, decimalMark),
                printOptions = new PrintOptions { printDataTags = new ObservableCollection<PrintOptionsDataTag>() }
            };
        }
    }
}
