/*
 * Flags and decimal mark that CsvFormatOptions and PdfFormatOptions inherit; the self-referencing
 * constraint lets one static factory build the right subclass.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v200.Concretes
{
    /// <summary>
    /// What the csv and the pdf format options share.
    /// </summary>
    public abstract class FormatOptions<T> : ConcreteBase where T : FormatOptions<T>, new()
    {
        public bool isNewOutput { get; set; }

        public bool normalized { get; set; }

        public bool cumulative { get; set; }

        public string decimalMark { get; set; }

        /// <summary>
        /// The new() constraint allows new T(); CsvFormatOptions.CreateDefault(true, false, true,
        /// ",") yields a CsvFormatOptions holding exactly those four values.
        /// </summary>
        public static T CreateDefault(bool isNewOutput, bool normalized, bool cumulative, string decimalMark)
        {
            return new T { isNewOutput = isNewOutput, normalized = normalized, cumulative = cumulative, decimalMark = decimalMark };
        }
    }
}
