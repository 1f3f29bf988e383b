using System.IO.Hashing;
using System.Text;

namespace ApexZDriver.v200.LSDxFileFormat
{
    public static class LSDxFile
    {
        /// <returns>the CRC-32 of the text's UTF-8 bytes as 8 hex digits</returns>
        public static string CalculateCheckSum(string text)
        {
            return Crc32.HashToUInt32(Encoding.UTF8.GetBytes(text)).ToString("X8");
        }

        public static bool VerifyCheckSum(string text, string checkSum)
        {
            return CalculateCheckSum(text) == checkSum;
        }
    }
}
