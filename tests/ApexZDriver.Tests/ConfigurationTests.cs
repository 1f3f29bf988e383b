/*
 * Checks the configuration helpers from end to end. A version 1.01 configuration and its settings
 * are read from test data and converted to the 2.00, 2.01, 2.02 and 2.03 config classes, then
 * saved, parsed back and checked field by field. Parsing is expected to pick the class from the
 * stored version, to refuse unsupported versions and edited content, and saving refuses versions
 * above 2.03 or none. Smaller tests cover templates for each model and version, firmware version
 * parsing, the checksum and permission levels.
 */
using System;
using System.IO;
using System.Linq;
using ApexZDriver.Communication;
using ApexZDriver.Communication.Concretes;
using ApexZDriver.Instrument;
using ApexZDriver.v200.LSDxFileFormat;
using Newtonsoft.Json;
using XZ.NET;
using Xunit;

namespace ApexZDriver.Tests
{
    public class ConfigurationTests
    {
        /// <summary>
        /// Raw JSON text read once for the class; being a string, each test parses its own objects
        /// from it and none can change it for another.
        /// </summary>
        private static readonly string Config101 = File.ReadAllText(ApexZDevice.Data("config101.json"));

        /// <summary>
        /// Reads and deserializes the settings file on every call, so each conversion gets its own
        /// settings object and edits made in one test cannot reach another.
        /// </summary>
        private static v101.Concretes.InstrumentSettings Settings101()
        {
            return JsonConvert.DeserializeObject<v101.Concretes.InstrumentSettings>(File.ReadAllText(ApexZDevice.Data("settings101.json")));
        }

        /// <summary>
        /// Converts the parsed 1.01 config together with the separately stored 1.01 settings; some
        /// tests instead call the helper overload that takes only the JSON string.
        /// </summary>
        private static T Convert<T>() where T : IInstrumentConfigBase
        {
            return ConfigurationHelper.Convert<T>(ConfigurationHelper.GetInstrumentConfig(Config101), Settings101());
        }

        [Fact]
        public void SavedConfigLoadsBackTheSame()
        {
            var config = Convert<v230.Concretes.InstrumentConfig>();
            // A new temporary directory gives each run a fixed file name, and the test expects
            // ConfigName to equal that name without its extension.
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Cleanroom.lscx");
            var stream = new MemoryStream();

            ConfigurationHelper.SaveConfigToFile(config, path);
            ConfigurationHelper.SaveConfigToStream(config, stream);

            var fromFile = Assert.IsType<v230.Concretes.InstrumentConfig>(ConfigurationHelper.GetInstrumentConfig(new FileInfo(path)));
            Assert.Equal("Cleanroom", fromFile.ConfigName);
            // Both sides are serialized to JSON so the configs are compared by content, not by
            // reference.
            Assert.Equal(JsonConvert.SerializeObject(config), JsonConvert.SerializeObject(fromFile));
            // Reading from a copy of the saved bytes starts at position zero, whatever position
            // saving left in the original stream.
            var fromStream = ConfigurationHelper.GetInstrumentConfig(new MemoryStream(stream.ToArray()));
            Assert.Equal(JsonConvert.SerializeObject(config), JsonConvert.SerializeObject(fromStream));
        }

        [Fact]
        public void ModifiedFileIsRefused()
        {
            string text;
            // Generates a valid 2.02 template and unpacks its XZ-compressed bytes to plain text so
            // one value can be edited without updating the stored checksum.
            using (var reader = new StreamReader(new XZInputStream(new MemoryStream(InstrumentConfigExt.GenerateNewConfig(ApexConfigType.ApexZ3Standard, "2.02")))))
            {
                text = reader.ReadToEnd();
            }

            var modified = new MemoryStream();
            using (var xz = new XZOutputStream(modified))
            {
                // Recompressing the edited text keeps the XZ container readable, so parsing gets
                // past decompression and reaches the modification check.
                xz.WriteString(text.Replace("28.316", "28.3"));
            }

            // The stream overload is expected to throw a plain Exception with this exact message,
            // while the FileInfo overload below returns null for the same bytes instead of
            // throwing.
            var error = Assert.Throws<Exception>(() => ConfigurationHelper.GetInstrumentConfig(new MemoryStream(modified.ToArray())));
            Assert.Equal("Error: Configuration file has been manually modified", error.Message);
            var path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "Modified.lscx");
            File.WriteAllBytes(path, modified.ToArray());
            Assert.Null(ConfigurationHelper.GetInstrumentConfig(new FileInfo(path)));
        }

        [Fact]
        public void SavingRefusesConfigsAbove203OrWithoutAVersion()
        {
            var config = Convert<v230.Concretes.InstrumentConfig>();
            // 2.04 is one above the newest supported version; stream saving is expected to refuse
            // it and file saving to refuse a null version, both with ArgumentException.
            config.Validation.Version = "2.04";
            Assert.Throws<ArgumentException>(() => ConfigurationHelper.SaveConfigToStream(config, new MemoryStream()));

            config.Validation.Version = null;
            Assert.Throws<ArgumentException>(() => ConfigurationHelper.SaveConfigToFile(config, Path.GetTempFileName()));
        }

        [Fact]
        public void ParsedConfigIsOfTheClassOfItsVersion()
        {
            Assert.IsType<v101.Concretes.InstrumentConfig>(ConfigurationHelper.GetInstrumentConfig(Config101));
            // JSON holding only the version is enough to choose the class; the 2.01 case shows the
            // version is also read from ValidationOld, and an unknown version throws
            // NotSupportedException.
            Assert.IsType<v200.Concretes.InstrumentConfig>(ConfigurationHelper.GetInstrumentConfig("{\"Validation\":{\"Version\":\"2.00\"}}"));
            Assert.IsType<v210.Concretes.InstrumentConfig>(ConfigurationHelper.GetInstrumentConfig("{\"ValidationOld\":{\"Version\":\"2.01\"}}"));
            Assert.Throws<NotSupportedException>(() => ConfigurationHelper.GetInstrumentConfig("{\"Validation\":{\"Version\":\"2.04\"}}"));
        }

        [Fact]
        public void ConvertTo200TurnsRoomsIntoGroupsAndRecipesIntoRecipesAndCertifications()
        {
            // Expected result of the 1.01 data: one group with locations 1 and 2, each location in
            // groups 0 and the new group, one Hourly recipe with a preset for each location whose
            // sampleTime is 60, one certification and users numbered 1 to 3.
            var config = Convert<v200.Concretes.InstrumentConfig>();

            Assert.Equal("2.00", config.Validation.Version);
            var group = Assert.Single(config.Groups);
            Assert.Equal(new[] { 1, 2 }, group.Locations);
            Assert.All(config.Locations, location => Assert.Equal(new[] { 0, group.GroupNumber }, location.groups));
            var recipe = Assert.Single(config.Recipes);
            Assert.Equal("Hourly", recipe.name);
            Assert.Equal(new[] { 1, 2 }, recipe.manualPresets.Select(preset => preset.locationNumber));
            Assert.Equal(60, recipe.manualPresets[0].sampleParam.sampleTime);
            var certification = Assert.Single(config.Certifications);
            Assert.Equal("ISO14644", certification.certificationType);
            Assert.Equal(new int?[] { 1, 2, 3 }, config.Users.Select(user => user.userNumber));
            Assert.Equal("Manual", config.Settings.zeroCountParam.mode);
            var settings = JsonConvert.SerializeObject(config.Settings);
            Assert.Contains("\"decimalMark\":\",\"", settings);
            Assert.Contains("\"msdOptions\"", settings);

            // Converting to the version the text already has is expected to give null rather than
            // a copy.
            Assert.Null(ConfigurationHelper.Convert<v101.Concretes.InstrumentConfig>(Config101));
        }

        [Fact]
        public void ConvertTo201AddsUserGroupsAndAuthentication()
        {
            // Four user groups are created, typed admin, none, none and unassigned; the first
            // holds users 0 and 1, and the third user lists userGroup 3 while the third group
            // lists user 3.
            var config = ConfigurationHelper.Convert<v210.Concretes.InstrumentConfig>(Config101);

            Assert.Equal("2.01", config.Validation.Version);
            Assert.Equal(new[] { "admin", null, null, "unassigned" }, config.UserGroups.Select(userGroup => userGroup.type));
            Assert.Equal(new[] { 0, 1 }, config.UserGroups[0].users);
            Assert.Equal(new[] { 2 }, config.UserGroups[1].users);
            Assert.Equal(new[] { 3 }, config.UserGroups[2].users);
            Assert.Equal(new[] { 3 }, config.Users[2].userGroup);
            Assert.Equal(5, config.Settings.authenticationParam.loginRetry);
            Assert.Equal(1800, config.Settings.authenticationParam.accountLockDuration);
            Assert.True(config.Recipes[0].outputParam.printOptions.printBatch);
        }

        [Fact]
        public void ConvertTo202AddsFormatOptionsAndDataTags()
        {
            // At 2.02 the version is in Validation and ValidationOld keeps an empty one; the comma
            // decimal mark reaches csvFormatOptions, and printBatch, true after the 2.01 step,
            // becomes null.
            var config = Convert<v220.Concretes.InstrumentConfig>();

            Assert.Equal("2.02", config.Validation.Version);
            Assert.Equal(string.Empty, config.ValidationOld.Version);
            Assert.Empty(config.DataTags);
            var output = config.Recipes[0].outputParam;
            Assert.Equal(",", output.csvFormatOptions.decimalMark);
            Assert.True(output.csvFormatOptions.isNewOutput);
            Assert.Null(output.printOptions.printBatch);
            Assert.Empty(output.printOptions.printDataTags);
            Assert.Null(config.Settings.outputParam.msdOptions.csvParams.dataFormat);
            Assert.Null(config.UserGroups[0].settingScreenPermissions.users.read);
        }

        [Fact]
        public void ConvertTo203AddsAlarmsOutputNtpAuditTrailAndNetworkPrinter()
        {
            // Expected defaults after the 2.03 step: NTP poll interval 64, allowed drift 5, CIFS
            // output enabled, audit trail and network printer settings present.
            var config = ConfigurationHelper.Convert<v230.Concretes.InstrumentConfig>(Config101);

            Assert.Equal("2.03", config.Validation.Version);
            Assert.NotNull(config.Recipes[0].manualPresets[0].environmentalAlarmParam);
            Assert.IsType<v230.Concretes.InstrumentSettingsOutputParam>(config.Certifications[0].outputParam);
            Assert.True(config.Settings.outputParam.cifsOptions.enable);
            Assert.Equal(64, config.Settings.dateTimeParam.ntpPollInterval);
            Assert.Equal(5, config.Settings.dateTimeParam.ntpDriftAllowed);
            Assert.NotNull(config.Settings.auditTrailParam);
            Assert.NotNull(config.Settings.networkPrinterParam);
            Assert.True(config.UserGroups[2].dataReportScreenPermissions.filterAuditTrails.execute);
        }

        [Fact]
        public void NewConfigsAreTheTemplatesOfEachModelAndVersion()
        {
            // Every supported version is tried with both models; each generated template must pass
            // the parser and keep its version, model and pretty model name.
            foreach (var version in new[] { "2.00", "2.01", "2.02", "2.03" })
            {
                foreach (var type in new[] { ApexConfigType.ApexZ3Standard, ApexConfigType.ApexZ50Standard })
                {
                    var config = ConfigurationHelper.GetInstrumentConfig(new MemoryStream(InstrumentConfigExt.GenerateNewConfig(type, version)));
                    Assert.Equal(version, config.Validation.Version);
                    Assert.Equal(type, config.GetConfigType());
                    Assert.Equal(type.GetPrettyString(), config.Validation.Model);
                }
            }

            // Template generation gives null for an unsupported version, and a config with no
            // model set reports Unknown.
            Assert.Null(InstrumentConfigExt.GenerateNewConfig(ApexConfigType.ApexZ3Standard, "2.04"));
            Assert.Equal(ApexConfigType.Unknown, new InstrumentConfigBase().GetConfigType());
        }

        [Fact]
        public void FirmwareVersionIsTheFirstWordOfMean()
        {
            // The leading space is skipped and the first word, 2.3.0, becomes the version; text
            // that is not a version, or a null Mean, gives null.
            Assert.Equal(new Version(2, 3, 0), new AutoDiscoveryFirmware { Mean = " 2.3.0 build 7" }.GetVersion());
            Assert.Null(new AutoDiscoveryFirmware { Mean = "unknown" }.GetVersion());
            Assert.Null(new AutoDiscoveryFirmware().GetVersion());
        }

        [Fact]
        public void CheckSumIsTheCrc32OfTheText()
        {
            // The expected value is the CRC-32 of the digits 1 to 9 as eight uppercase hex digits;
            // changing the last digit makes verification fail.
            Assert.Equal("CBF43926", LSDxFile.CalculateCheckSum("123456789"));
            Assert.False(LSDxFile.VerifyCheckSum("123456780", "CBF43926"));
        }

        [Fact]
        public void PermissionLevelsDiffer()
        {
            // Each call builds a new level, so equality compares contents; the boolean changes the
            // level, as the operator with true may execute filterAuditTrails while the
            // administrator with false has none.
            var administrator = ConfigurationHelper.GetAdministratorPermissionLevel(false);

            Assert.True(administrator.IsPermissionEqualTo(ConfigurationHelper.GetAdministratorPermissionLevel(false)));
            Assert.False(administrator.IsPermissionEqualTo(ConfigurationHelper.GetPowerUserPermissionLevel(false)));
            Assert.False(ConfigurationHelper.GetPowerUserPermissionLevel(false).IsPermissionEqualTo(ConfigurationHelper.GetOperatorPermissionLevel(false)));
            Assert.False(administrator.IsPermissionEqualTo(ConfigurationHelper.GetAdministratorPermissionLevel(true)));
            Assert.False(administrator.IsPermissionEqualTo(null));
            Assert.False(ConfigurationHelper.GetOperatorPermissionLevel(false).settingScreenPermissions.users.edit);
            Assert.Null(administrator.dataReportScreenPermissions.filterAuditTrails);
            Assert.True(ConfigurationHelper.GetOperatorPermissionLevel(true).dataReportScreenPermissions.filterAuditTrails.execute);
        }
    }
}
