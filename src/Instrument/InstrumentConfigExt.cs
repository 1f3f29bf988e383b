/*
 * Helpers that map an instrument model to a config family and load a blank config file for that
 * family. The file is read from the embedded resources of the assembly that matches a config file
 * version. The enum overload builds the resource name from GetPrettyString plus ".lscx" and hands
 * it to the string overload. GetConfigType reads the model text from a config object's Validation
 * section.
 */
using System;
using System.IO;
using System.Linq;
using ApexZDriver.Communication;

namespace ApexZDriver.Instrument
{
    public static class InstrumentConfigExt
    {
        public static byte[] GenerateNewConfig(ApexConfigType type, string configFileVersion)
        {
            // ApexZ3Standard becomes "ApexZ3.lscx". Unknown becomes ".lscx", because
            // GetPrettyString returns an empty string for it.
            return GenerateNewConfig(type.GetPrettyString() + ".lscx", configFileVersion);
        }
        public static byte[] GenerateNewConfig(string embeddedResourceFilename, string configFileVersion)
        {
            System.Reflection.Assembly assembly;
            // The version string chooses the assembly whose resources are searched; "2.01" maps to
            // v210, "2.02" to v220 and "2.03" to v230. Any other string, including null, returns
            // null before any lookup.
            switch (configFileVersion)
            {
                case "2.00": { assembly = typeof(ApexZDriver.v200.ApexZInstrument).Assembly; break; }
                case "2.01": { assembly = typeof(ApexZDriver.v210.ApexZInstrument).Assembly; break; }
                case "2.02": { assembly = typeof(ApexZDriver.v220.ApexZInstrument).Assembly; break; }
                case "2.03": { assembly = typeof(ApexZDriver.v230.ApexZInstrument).Assembly; break; }
                default:
                    {
                        return null;
                    }
            }


            // LINQ Single throws when no resource name, or more than one, ends with the filename,
            // so the suffix must be unique within that assembly. The whole stream is read into one
            // array.
            using (var stream = assembly.GetManifestResourceStream(assembly.GetManifestResourceNames().Single(manifestResourceName => manifestResourceName.EndsWith(embeddedResourceFilename))))
            {
                using (var reader = new BinaryReader(stream))
                {
                    return reader.ReadBytes((int)stream.Length);
                }
            }
        }

        public static ApexConfigType GetConfigType(this IInstrumentConfigBase item)
        {
            // The match ignores case because of ToLower, and "z3" is tested before "z50". A null
            // item, Validation or Model gives Unknown. For example, model "ApexZ3" gives
            // ApexZ3Standard.
            if (item != null && item.Validation?.Model?.ToLower().Contains("z3") == true)
                return ApexConfigType.ApexZ3Standard;
            else if (item != null && item.Validation?.Model?.ToLower().Contains("z50") == true)
                return ApexConfigType.ApexZ50Standard;
            else
                return ApexConfigType.Unknown;
        }


        public static string GetPrettyString(this ApexConfigType type)
        {
            switch (type)
            {
                case ApexConfigType.ApexZ3Standard: { return "ApexZ3"; }
                case ApexConfigType.ApexZ50Standard: { return "ApexZ50"; }
                // Unknown gives an empty string, while a value outside the enum gives null;
                // callers that build a file name get ".lscx" or a "null" prefix respectively.
                case ApexConfigType.Unknown: { return string.Empty; }
                default:
                    {
                        return null;
                    }
            }
        }
    }
}
