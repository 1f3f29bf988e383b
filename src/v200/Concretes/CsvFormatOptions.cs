/*
 * CSV variant of FormatOptions; passing itself as T makes CreateDefault return a CsvFormatOptions.
 */
namespace ApexZDriver.v200.Concretes
{
    public class CsvFormatOptions : FormatOptions<CsvFormatOptions>
    {
    }
}
