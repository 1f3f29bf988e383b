/*
 * Shared version constants: five firmware versions as System.Version values and the newest config
 * file version, held as a string.
 */
using System;

namespace ApexZDriver.Helper
{
    public static class Configuration
    {
        /// <summary>
        /// System.Version compares part by part, so new Version(2, 3) &lt; FirmwareVersion24 is
        /// true.
        /// </summary>
        public static readonly Version FirmwareVersion20 = new Version(2, 0);
        public static readonly Version FirmwareVersion21 = new Version(2, 1);
        public static readonly Version FirmwareVersion22 = new Version(2, 2);
        public static readonly Version FirmwareVersion23 = new Version(2, 3);
        public static readonly Version FirmwareVersion24 = new Version(2, 4);

        public const string MaxSupportedConfigFileVersion = "2.03";
    }
}
