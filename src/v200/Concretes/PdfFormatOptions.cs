/*
 * PDF variant of FormatOptions; CreateDefault on it returns a PdfFormatOptions.
 */
namespace ApexZDriver.v200.Concretes
{
    public class PdfFormatOptions : FormatOptions<PdfFormatOptions>
    {
    }
}
