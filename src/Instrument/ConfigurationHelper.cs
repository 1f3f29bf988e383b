/*
 * Reads, writes and migrates instrument configurations, either as compressed files with a trailing
 * checksum or by downloading them from a connected instrument. Saving serializes a config to JSON,
 * appends a checksum and a CRLF, and XZ-compresses the result. Loading reverses those steps,
 * verifies the checksum, then picks the concrete config type from the version string in the
 * validation block. Convert runs version-to-version migration steps in a fixed order, and each
 * step hands its result to the next through one local variable. Several steps fill new fields by
 * merging in default settings generated for the target version, and the user-group builders and
 * the permission comparison support the 2.01 step.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ApexZDriver.v101;
using ApexZDriver.v200;
using ApexZDriver.v210;
using ApexZDriver.v220;
using ApexZDriver.v230;
using ApexZDriver.v200.Concretes;
using ApexZDriver.v200.LSDxFileFormat;
using ApexZDriver.v210.Concretes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using XZ.NET;
using ApexZDriver.v220.Concretes;
using ApexZDriver.Instrument.JsonInterfaces;
using ApexZDriver.v230.Concretes;
using ApexZDriver.Communication;
using ApexZDriver.Helper;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.Instrument
{
    /// <summary>
    /// Holds no state between calls, so each method works only on its arguments and on the objects
    /// returned by the instrument and the default-config generator.
    /// </summary>
    public static class ConfigurationHelper
    {
        /// <summary>
        /// Parses the first space-separated token of the trimmed firmware.Mean, so "2.3.1 build7"
        /// gives 2.3.1. Returns null when firmware or Mean is null or the token does not parse, and
        /// callers read null as no usable firmware version.
        /// </summary>
        public static Version GetVersion(this AutoDiscoveryFirmware firmware)
        {
            if (firmware?.Mean != null)
            {
                try
                {
                    // Version needs at least major.minor, so a bare "2" or a token like "abc"
                    // throws here and ends in the catch, which returns null.
                    return new Version(firmware.Mean.Trim().Split(' ')[0]);
                }
                catch
                {
                    // intentionally empty
                }
            }

            return null;
        }

        /// <summary>
        /// Validates first, then writes through SaveConfigToStream, and returns the path it was
        /// given.
        /// </summary>
        public static string SaveConfigToFile(IInstrumentConfigBase instrumentConfig, string fullPath)
        {
            if (instrumentConfig == null || fullPath == null)
                throw new ArgumentException("Null parameters passed in");

            // The check runs before File.Create, so an unversioned or too-new config fails without
            // creating or truncating the target file. CompareOrdinal compares character by
            // character: "2.01" sorts below "2.02" because '1' < '2' at the last position.
            if (instrumentConfig?.Validation?.Version == null || string.CompareOrdinal(instrumentConfig.Validation.Version, Configuration.MaxSupportedConfigFileVersion) > 0)
            {
                throw new ArgumentException("This application only supports LSCx file versions up to version " + Configuration.MaxSupportedConfigFileVersion);
            }

            // File.Create replaces any existing file at fullPath, and the using block disposes it
            // whether SaveConfigToStream returns or throws.
            using (FileStream fileStream = File.Create(fullPath))
            {
                SaveConfigToStream(instrumentConfig, fileStream);
            }

            return fullPath;
        }

        /// <summary>
        /// Writes the layout that GetInstrumentConfig(Stream) reads: UTF-8 JSON, then its checksum,
        /// then CRLF, all inside one XZ-compressed stream. It repeats the null and version checks
        /// from SaveConfigToFile, so direct callers are checked too.
        /// </summary>
        public static void SaveConfigToStream(IInstrumentConfigBase instrumentConfig, Stream stream)
        {
            if (instrumentConfig == null || stream == null)
                throw new ArgumentException("Null parameters passed in");

            if (instrumentConfig?.Validation?.Version == null || string.CompareOrdinal(instrumentConfig.Validation.Version, Configuration.MaxSupportedConfigFileVersion) > 0)
            {
                throw new ArgumentException("This application only supports LSCx file versions up to version " + Configuration.MaxSupportedConfigFileVersion);
            }

            // The checksum is computed over exactly this string, so any change to serialization
            // settings has to happen before this line or the file will fail verification on load.
            string instrumentConfigString = JsonConvert.SerializeObject(instrumentConfig);

            using (XZOutputStream xzOutputStream = new XZOutputStream(stream))
            {
                // The order is fixed by the reader. It trims the text, which drops the CRLF, then
                // takes the last 8 characters as the checksum and everything before them as JSON.
                // The checksum must therefore follow the JSON directly and be exactly 8 characters
                // long.
                xzOutputStream.WriteString(instrumentConfigString);
                xzOutputStream.WriteString(LSDxFile.CalculateCheckSum(instrumentConfigString));
                xzOutputStream.WriteString("\r\n");
            }
        }

        /// <summary>
        /// Downloads and saves in one call. When the firmware version cannot be parsed, the
        /// download returns null and SaveConfigToFile throws ArgumentException for the null config.
        /// </summary>
        public static async Task<string> SaveConfigToFile(AutoDiscoverResponse autoDiscoverResponse, string fullPath)
        {
            return SaveConfigToFile((IInstrumentConfigBase)await GetInstrumentConfig(autoDiscoverResponse), fullPath);
        }

        /// <summary>
        /// Stream form of the download-and-save. The unparsable-firmware case ends the same way, as
        /// an ArgumentException from the null check in SaveConfigToStream.
        /// </summary>
        public static async Task SaveConfigToStream(AutoDiscoverResponse autoDiscoverResponse, Stream stream)
        {
            SaveConfigToStream((IInstrumentConfigBase)await GetInstrumentConfig(autoDiscoverResponse), stream);
        }

        /// <summary>
        /// Encoding.UTF8.GetBytes emits no byte-order mark, so consecutive calls concatenate
        /// cleanly into one text. An empty string writes zero bytes.
        /// </summary>
        public static void WriteString(this Stream stream, string stringValue)
        {
            byte[] data = System.Text.Encoding.UTF8.GetBytes(stringValue);
            stream.Write(data, 0, data.Length);
        }

        /// <summary>
        /// Connects, downloads the instrument's config and migrates it to T. Returns default(T)
        /// without connecting when the response or its firmware version is missing or unparsable.
        /// </summary>
        public static async Task<T> Convert<T>(AutoDiscoverResponse autoDiscoverResponse)
            where T : IInstrumentConfigBase
        {
            // A null response short-circuits to null here, and GetVersion itself returns null for
            // a null Firmware.
            Version firmwareVersion = autoDiscoverResponse?.Firmware.GetVersion();
            if (firmwareVersion == null)
            {
                return default(T);
            }

            IApexZInstrumentBase apexZInstrument = await ApexFactory.Connect(autoDiscoverResponse, true, 20000);

            IInstrumentConfigBase instrumentConfig;
            // v101 instruments deliver config and settings as separate objects, so both are read.
            // The two-argument Convert folds the settings into the migrated config.
            if (apexZInstrument is ApexZDriver.v101.ApexZInstrument apexZ3)
            {
                ApexZDriver.v101.Concretes.InstrumentConfig instrumentConfigOld = await apexZ3.GetConfig(0, false);
                ApexZDriver.v101.Concretes.InstrumentSettings instrumentSettings = await apexZ3.GetInstrumentSettings(0, false);
                instrumentConfig = Convert<T>(instrumentConfigOld, instrumentSettings);
            }
            else if (apexZInstrument is IApexZInstrumentWithStandardConcretes apexZ)
            {
                // Standard instruments return one object that already carries its version.
                // Convert<T> yields default(T) when that type, version or T falls outside its
                // gates.
                IInstrumentConfigWithName instrumentConfigOld = await apexZ.GetConfig(0, false);

                instrumentConfig = Convert<T>((IInstrumentConfigBase)instrumentConfigOld);
            }
            else
            {
                throw new NotImplementedException($"No conversion path for firmware version {firmwareVersion} to {typeof(T)}");
            }

            // Close runs only after both downloads and the conversion have finished, so the
            // connection stays open for the whole exchange.
            await apexZInstrument.Close(true, true, false);

            return (T)instrumentConfig;
        }

        /// <summary>
        /// Parses JSON into the type that matches its version, then migrates it. For example, JSON
        /// marked "2.01" with T as the v230 config is read as a v210 config. It then passes through
        /// the 2.01→2.02 and 2.02→2.03 steps and ends with Version "2.03".
        /// </summary>
        public static T Convert<T>(string configJson)
            where T : IInstrumentConfigBase
        {
            IInstrumentConfigBase instrumentConfig = GetInstrumentConfig(configJson);
            instrumentConfig = Convert<T>(instrumentConfig);
            
            // A null result means Convert rejected the source or T. A result without a version is
            // also treated as failure, so in both cases callers get default(T).
            if (instrumentConfig == null || instrumentConfig.Validation?.Version == null)
            {
                return default(T);
            }

            return (T)instrumentConfig;
        }

        /// <summary>
        /// Three gates come first: the source must be one of the five known config types, T one of
        /// the four versioned targets, and the source version null or not above the maximum.
        /// Otherwise the result is default(T). The steps then run top to bottom. Each replaces
        /// oldInstrumentConfig with its output, so the next step's type test sees the upgraded
        /// object. Only the first step reads oldInstrumentSettings.
        /// </summary>
        public static T Convert<T>(IInstrumentConfigBase oldInstrumentConfig, ApexZDriver.v101.Concretes.InstrumentSettings oldInstrumentSettings = null)
            where T : IInstrumentConfigBase
        {
            bool isOldConfig = 
                oldInstrumentConfig is ApexZDriver.v101.Concretes.InstrumentConfig
                || oldInstrumentConfig is ApexZDriver.v200.Concretes.InstrumentConfig
                || oldInstrumentConfig is ApexZDriver.v210.Concretes.InstrumentConfig
                || oldInstrumentConfig is ApexZDriver.v220.Concretes.InstrumentConfig
                || oldInstrumentConfig is ApexZDriver.v230.Concretes.InstrumentConfig;

            bool isNewConfig = 
                typeof(T) == typeof(ApexZDriver.v200.Concretes.InstrumentConfig) 
                || typeof(T) == typeof(ApexZDriver.v210.Concretes.InstrumentConfig)
                || typeof(T) == typeof(ApexZDriver.v220.Concretes.InstrumentConfig)
                || typeof(T) == typeof(ApexZDriver.v230.Concretes.InstrumentConfig);

            // A null version passes this gate, because v101 configs are recognised by having no
            // version at all.
            bool isValidConfig = oldInstrumentConfig.Validation?.Version == null || string.CompareOrdinal(oldInstrumentConfig.Validation.Version, Configuration.MaxSupportedConfigFileVersion) <= 0;

            if (!isOldConfig || !isNewConfig || !isValidConfig)
            {
                return default(T);
            }

            // v1.00 -> v2.00
            if (oldInstrumentConfig is ApexZDriver.v101.Concretes.InstrumentConfig oldInstrumentConfigV101)
            {
                // The first step runs only when T implements IInstrumentConfigWithName. The JSON
                // round trip keeps every property whose serialized name also exists in the v200
                // type. Properties without a match are dropped, and new ones keep their defaults.
                if (typeof(IInstrumentConfigWithName).IsAssignableFrom(typeof(T)))
                {
                    var newInstrumentConfig = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.InstrumentConfig>(JsonConvert.SerializeObject(oldInstrumentConfigV101));
                    // With null oldInstrumentSettings, SerializeObject gives "null", which
                    // deserializes back to null. Settings then stays null, and the
                    // default-settings merge below supplies every value.
                    newInstrumentConfig.Settings = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.InstrumentSettings>(JsonConvert.SerializeObject(oldInstrumentSettings));

                    // Groups, presets and certifications are rebuilt from the old rooms and
                    // recipes below, so whatever the round trip produced for them is discarded.
                    newInstrumentConfig.Groups = new System.Collections.ObjectModel.ObservableCollection<ApexZDriver.v200.Concretes.Group>();
                    newInstrumentConfig.Presets = new System.Collections.ObjectModel.ObservableCollection<ApexZDriver.v200.Concretes.Preset>();
                    newInstrumentConfig.Certifications = new System.Collections.ObjectModel.ObservableCollection<ApexZDriver.v200.Concretes.Certification>();

                    // Every location starts in group 0 and preset 0. Locations that belong to a
                    // room gain that room's group further down.
                    foreach (var newInstrumentConfigLocation in newInstrumentConfig.Locations)
                    {
                        newInstrumentConfigLocation.groups = new System.Collections.ObjectModel.ObservableCollection<int>(new int[1] { 0 });
                        newInstrumentConfigLocation.presets = new System.Collections.ObjectModel.ObservableCollection<int>(new int[1] { 0 });
                    }

                    foreach (var room in oldInstrumentConfigV101.Rooms)
                    {
                        // Room groups are numbered from 1 upward, one past the current maximum.
                        // Rooms A and B become groups 1 and 2, which leaves 0 for the group every
                        // location starts in.
                        int nextRoomGroupNumber = newInstrumentConfig.Groups.Any() ? newInstrumentConfig.Groups.Max(r => r.GroupNumber) + 1 : 1;
                        var group = ApexZDriver.v200.Concretes.Group.CreateNewEmptyGroup(room.Name, nextRoomGroupNumber);

                        // Distinct keeps a location listed twice in one room from being added to
                        // that room's group twice.
                        var locationNumbers = room.Locations.Distinct().ToList();
                        foreach (int locationNumber in locationNumbers)
                        {
                            // Several locations may share a number. The first keeps it, and each
                            // further one gets the current maximum plus one. For example,
                            // locations numbered 1, 2, 2 become 1, 2, 3, so the group records
                            // distinct numbers.
                            var locations = newInstrumentConfig.Locations.Where(l => l.locationNumber == locationNumber).ToList();

                            for (int i = 0; i < locations.Count; i++)
                            {
                                if (i > 0)
                                {
                                    locations[i].locationNumber = newInstrumentConfig.Locations.Any() ? newInstrumentConfig.Locations.Max(l => l.locationNumber) + 1 : 1;
                                }

                                // The groups list is replaced rather than appended, leaving the
                                // location in group 0 and this room's group.
                                locations[i].groups = new System.Collections.ObjectModel.ObservableCollection<int>(new int[2] { 0, nextRoomGroupNumber });
                                group.Locations.Add(locations[i].locationNumber);
                            }
                        }

                        newInstrumentConfig.Groups.Add(group);
                    }

                    // Recipes are rebuilt from the old list: CUSTOM recipes stay recipes, and
                    // every other type becomes a certification.
                    newInstrumentConfig.Recipes.Clear();
                    foreach (var recipe in oldInstrumentConfigV101.Recipes)
                    {
                        // The match ignores case, so "custom" also stays a recipe. Numbers run 1,
                        // 2, … per kind in source order. Old recipes [CUSTOM A, ISO B, custom C]
                        // give recipes A=1 and C=2 and certification B=1.
                        if (string.Equals(recipe.recipeType, "CUSTOM", StringComparison.OrdinalIgnoreCase))
                        {
                            int nextRecipeNumber = newInstrumentConfig.Recipes.Any() ? newInstrumentConfig.Recipes.Max(r => r.recipeNumber) + 1 : 1;
                            var newRecipe = ApexZDriver.v200.Concretes.Recipe.CreateNewEmptyRecipe(recipe.name, nextRecipeNumber, null, null);
                            // Cleared so the new recipe holds only the old recipe's locations,
                            // each with exactly one manual preset.
                            newRecipe.locations.Clear();
                            newRecipe.manualPresets.Clear();

                            foreach (int location in recipe.locations)
                            {
                                newRecipe.locations.Add(location);
                                // Each manual preset uses preset 0 and copies the recipe's sample
                                // parameters. alarmParam and channelParam are both built from the
                                // same old particleParam, each through its own JSON round trip, so
                                // each gets its own instance.
                                newRecipe.manualPresets.Add(new ApexZDriver.v200.Concretes.ManualPreset
                                {
                                    locationNumber = location,
                                    presetNumber = 0,
                                    sampleParam = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.SampleParam>(JsonConvert.SerializeObject(recipe.sampleParam)),
                                    alarmParam = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.AlarmParam>(JsonConvert.SerializeObject(recipe.particleParam)),
                                    channelParam = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.ChannelParam>(JsonConvert.SerializeObject(recipe.particleParam))
                                });
                            }

                            newInstrumentConfig.Recipes.Add(newRecipe);
                        }
                        else
                        {
                            int nextCertificationNumber = newInstrumentConfig.Certifications.Any() ? newInstrumentConfig.Certifications.Max(c => c.certificationNumber) + 1 : 1;
                            var oldRecipeAsNewCertification = ApexZDriver.v200.Concretes.Certification.CreateNewEmptyCertification(recipe.name, nextCertificationNumber);

                            oldRecipeAsNewCertification.locations.Clear();
                            foreach (int location in recipe.locations)
                            {
                                oldRecipeAsNewCertification.locations.Add(location);
                            }

                            // The old recipe type string carries over unchanged as the
                            // certification type, so non-custom types keep their identity after
                            // the split.
                            oldRecipeAsNewCertification.certificationType = recipe.recipeType;
                            oldRecipeAsNewCertification.roomParam = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.RoomParam>(JsonConvert.SerializeObject(recipe.roomParam));
                            oldRecipeAsNewCertification.sampleParam = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.SampleParam>(JsonConvert.SerializeObject(recipe.sampleParam));
                            oldRecipeAsNewCertification.alarmParam = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.AlarmParam>(JsonConvert.SerializeObject(recipe.particleParam));
                            oldRecipeAsNewCertification.channelParam = JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.ChannelParam>(JsonConvert.SerializeObject(recipe.particleParam));
                            newInstrumentConfig.Certifications.Add(oldRecipeAsNewCertification);
                        }
                    }

                    // Users are renumbered 1, 2, 3… in collection order, overwriting their old
                    // numbers. The 2.01 step matches old and new users by these numbers.
                    int userNumber = 1;
                    foreach (var user in newInstrumentConfig.Users)
                    {
                        user.userNumber = userNumber++;
                    }

                    IInstrumentSettingsBase configDefaultSettings;
                    // Defaults come from a freshly generated config of the same config type at
                    // "2.00", read back through GetInstrumentConfig(Stream). The generated bytes
                    // must therefore use the compressed, checksummed file layout.
                    using (MemoryStream memoryStream = new MemoryStream(InstrumentConfigExt.GenerateNewConfig(InstrumentConfigExt.GetConfigType(oldInstrumentConfigV101), "2.00")))
                    {
                        configDefaultSettings = ((ApexZDriver.v200.Concretes.InstrumentConfig)GetInstrumentConfig(memoryStream)).Settings;
                    }

                    // The merge lays the converted settings over the defaults, and converted
                    // values win. Arrays are replaced whole rather than merged by index: defaults
                    // [1,2,3] with converted [9] give [9]. Newtonsoft ignores null values by
                    // default, so nulls keep the default value.
                    JObject jsonSettingsMergeObject = JObject.Parse(JsonConvert.SerializeObject(configDefaultSettings));
                    if (newInstrumentConfig.Settings != null)
                    {
                        jsonSettingsMergeObject.Merge(JObject.Parse(JsonConvert.SerializeObject(newInstrumentConfig.Settings)), new JsonMergeSettings
                        {
                            MergeArrayHandling = MergeArrayHandling.Replace
                        });
                    }

                    newInstrumentConfig.Settings = jsonSettingsMergeObject.ToObject<ApexZDriver.v200.Concretes.InstrumentSettings>();

                    // Renames the old zero-count modes: "Sample" becomes "Manual" and
                    // "Concentration" becomes "Auto". "None", "NONE", a null mode and any other
                    // value become "Disabled".
                    if (newInstrumentConfig.Settings?.zeroCountParam != null)
                    {
                        switch (newInstrumentConfig.Settings?.zeroCountParam?.mode)
                        {
                            default:
                            case "None":
                            case "NONE":
                                newInstrumentConfig.Settings.zeroCountParam.mode = "Disabled";
                                break;
                            case "Sample":
                                newInstrumentConfig.Settings.zeroCountParam.mode = "Manual";
                                break;
                            case "Concentration":
                                newInstrumentConfig.Settings.zeroCountParam.mode = "Auto";
                                break;
                        }
                    }

                    // Later steps find this object by type, and GetInstrumentConfig(string)
                    // chooses the concrete type from this string when the saved file is read back.
                    newInstrumentConfig.Validation.Version = "2.00";

                    // Passing the result on through this variable lets the 2.00→2.01 step below
                    // continue within the same call.
                    oldInstrumentConfig = newInstrumentConfig;
                }
            }

            // 2.00 -> 2.01
            if (oldInstrumentConfig is ApexZDriver.v200.Concretes.InstrumentConfig oldInstrumentConfigV200)
            {
                // Runs for every target after 2.00. After the JSON round trip into the v210 type,
                // recipes and certifications get fresh output parameters, replacing any that were
                // carried over.
                if (typeof(T) == typeof(ApexZDriver.v210.Concretes.InstrumentConfig) || typeof(T) == typeof(ApexZDriver.v220.Concretes.InstrumentConfig) || typeof(T) == typeof(ApexZDriver.v230.Concretes.InstrumentConfig))
                {
                    var newInstrumentConfig = JsonConvert.DeserializeObject<ApexZDriver.v210.Concretes.InstrumentConfig>(JsonConvert.SerializeObject(oldInstrumentConfigV200));

                    foreach (var recipe in newInstrumentConfig.Recipes)
                    {
                        recipe.outputParam = ApexZDriver.v200.Concretes.InstrumentSettingsOutputParam.CreateDefault(false, false, false, true);
                    }

                    foreach (var certification in newInstrumentConfig.Certifications)
                    {
                        certification.outputParam = ApexZDriver.v200.Concretes.InstrumentSettingsOutputParam.CreateDefault(false, false, false, true);
                    }

                    // Four groups are created with fixed numbers: Administrator 0, Unassigned 1,
                    // Power User 2 and Operator 3. Priorities run 1, 2, 3, 4 in creation order,
                    // which puts Unassigned last.
                    newInstrumentConfig.UserGroups = new System.Collections.ObjectModel.ObservableCollection<ApexZDriver.v210.Concretes.UserGroup>();

                    int priority = 1;

                    var adminUserGroup = GetAdministratorPermissionLevel(false);
                    adminUserGroup.userGroupNumber = 0;
                    adminUserGroup.priority = priority++;
                    // User 0 is added to the administrator group before any migrated admins.
                    adminUserGroup.users.Add(0);
                    adminUserGroup.type = "admin";
                    newInstrumentConfig.UserGroups.Add(adminUserGroup);

                    var powerUserGroup = GetPowerUserPermissionLevel(false);
                    powerUserGroup.userGroupNumber = 2;
                    powerUserGroup.priority = priority++;
                    newInstrumentConfig.UserGroups.Add(powerUserGroup);

                    var operatorUserGroup = GetOperatorPermissionLevel(false);
                    operatorUserGroup.userGroupNumber = 3;
                    operatorUserGroup.priority = priority++;
                    newInstrumentConfig.UserGroups.Add(operatorUserGroup);

                    var unassignedUserGroup = ApexZDriver.v210.Concretes.UserGroup.CreateDefault("Unassigned", 1, priority++, false);
                    unassignedUserGroup.type = "unassigned";
                    newInstrumentConfig.UserGroups.Add(unassignedUserGroup);

                    // Each new user is matched to its old counterpart by userNumber. Single throws
                    // if zero or several old users share that number, and .Value throws on a null
                    // number, so numbers must be present and unique.
                    foreach (var newUser in newInstrumentConfig.Users)
                    {
                        newUser.userGroup = new System.Collections.ObjectModel.ObservableCollection<int>();
                        newUser.passwordInvalid = new ApexZDriver.v210.Concretes.PasswordInvalid();
                        var oldUser = oldInstrumentConfigV200.Users.Single(_ => _.userNumber.Value == newUser.userNumber.Value);

                        // The admin flag wins over level: an admin goes only to group 0. A
                        // non-admin at level 2 goes to Power User (2), and any other level goes to
                        // Operator (3). Admins 1 and 3 leave the administrator group with users
                        // [0, 1, 3].
                        if (oldUser.admin)
                        {
                            adminUserGroup.users.Add(newUser.userNumber.Value);
                            newUser.userGroup.Add(0);
                        }
                        else if (oldUser.level == 2)
                        {
                            powerUserGroup.users.Add(newUser.userNumber.Value);
                            newUser.userGroup.Add(powerUserGroup.userGroupNumber);
                        }
                        else
                        {
                            operatorUserGroup.users.Add(newUser.userNumber.Value);
                            newUser.userGroup.Add(operatorUserGroup.userGroupNumber);
                        }
                    }

                    // Uses the same overlay as the first step with a generated "2.01" config.
                    // Fields new in 2.01 are filled in, and migrated values are kept.
                    IInstrumentSettingsBase configDefaultSettings;
                    using (MemoryStream memoryStream = new MemoryStream(InstrumentConfigExt.GenerateNewConfig(InstrumentConfigExt.GetConfigType(newInstrumentConfig), "2.01")))
                    {
                        configDefaultSettings = ((ApexZDriver.v210.Concretes.InstrumentConfig)GetInstrumentConfig(memoryStream)).Settings;
                    }

                    JObject jsonSettingsMergeObject = JObject.Parse(JsonConvert.SerializeObject(configDefaultSettings));
                    if (newInstrumentConfig.Settings != null)
                    {
                        jsonSettingsMergeObject.Merge(JObject.Parse(JsonConvert.SerializeObject(newInstrumentConfig.Settings)), new JsonMergeSettings
                        {
                            MergeArrayHandling = MergeArrayHandling.Replace
                        });
                    }

                    newInstrumentConfig.Settings = jsonSettingsMergeObject.ToObject<ApexZDriver.v210.Concretes.InstrumentSettings>();

                    // Applies only when the merged settings hold the v210 AuthenticationParam
                    // type; null fails the pattern and is left alone. The lock duration is stored
                    // in seconds, so 30 minutes becomes 1800.
                    if (newInstrumentConfig.Settings.authenticationParam is ApexZDriver.v210.Concretes.AuthenticationParam authenticationParam)
                    {
                        authenticationParam.loginRetry = 5;
                        authenticationParam.accountLockDuration = (int)TimeSpan.FromMinutes(30).TotalSeconds;
                    }

                    newInstrumentConfig.Validation.Version = "2.01";

                    oldInstrumentConfig = newInstrumentConfig;
                }
            }

            // 2.01 -> 2.02
            if (oldInstrumentConfig is ApexZDriver.v210.Concretes.InstrumentConfig oldInstrumentConfigV201)
            {
                // Runs when the target is 2.02 or 2.03.
                if (typeof(T) == typeof(ApexZDriver.v220.Concretes.InstrumentConfig) || typeof(T) == typeof(ApexZDriver.v230.Concretes.InstrumentConfig))
                {
                    var newInstrumentConfig = JsonConvert.DeserializeObject<ApexZDriver.v220.Concretes.InstrumentConfig>(JsonConvert.SerializeObject(oldInstrumentConfigV201));

                    // Validation is assigned the old object's instance, so both configs share it,
                    // and stamping "2.02" below also shows through the old object. ValidationOld
                    // gets a fresh object with one empty channel label and an empty Version.
                    // GetInstrumentConfig(string) reads it only when Validation or its Version is
                    // null.
                    newInstrumentConfig.Validation = oldInstrumentConfigV201.Validation;
                    newInstrumentConfig.ValidationOld = new ApexZDriver.Communication.Validation
                    {
                        ChannelLabels = new System.Collections.ObjectModel.ObservableCollection<string>() { string.Empty },
                        Version = string.Empty
                    };

                    // True only for the ApexZ3Standard config type. It is passed, along with the
                    // configured decimal mark, to the CSV and PDF format defaults created below.
                    bool isNewOutput = InstrumentConfigExt.GetConfigType(newInstrumentConfig) == ApexConfigType.ApexZ3Standard;

                    foreach (var recipe in newInstrumentConfig.Recipes)
                    {
                        recipe.outputParam.csvFormatOptions = ApexZDriver.v200.Concretes.CsvFormatOptions.CreateDefault(isNewOutput, false, true, newInstrumentConfig.Settings.displayParam.decimalMark);
                        recipe.outputParam.pdfFormatOptions = ApexZDriver.v200.Concretes.PdfFormatOptions.CreateDefault(isNewOutput, false, false, newInstrumentConfig.Settings.displayParam.decimalMark);
                        // Recipes and certifications are not part of the settings merge below, so
                        // the cleared printBatch and empty printDataTags stay exactly as set here.
                        recipe.outputParam.printOptions.printBatch = null;
                        recipe.outputParam.printOptions.printDataTags = new System.Collections.ObjectModel.ObservableCollection<PrintOptionsDataTag>();
                    }

                    foreach (var certification in newInstrumentConfig.Certifications)
                    {
                        certification.outputParam.csvFormatOptions = ApexZDriver.v200.Concretes.CsvFormatOptions.CreateDefault(isNewOutput, false, true, newInstrumentConfig.Settings.displayParam.decimalMark);
                        certification.outputParam.pdfFormatOptions = ApexZDriver.v200.Concretes.PdfFormatOptions.CreateDefault(isNewOutput, false, false, newInstrumentConfig.Settings.displayParam.decimalMark);
                        certification.outputParam.printOptions.printBatch = null;
                        certification.outputParam.printOptions.printDataTags = new System.Collections.ObjectModel.ObservableCollection<PrintOptionsDataTag>();
                    }

                    var newSettings = newInstrumentConfig.Settings;
                    // The config-level data tag list starts empty, like the printDataTags lists
                    // being emptied around it.
                    newInstrumentConfig.DataTags = new System.Collections.ObjectModel.ObservableCollection<DataTag>();

                    foreach (var userGroup in newInstrumentConfig.UserGroups)
                    {
                        // Clears the read flags for the users and service setting screens on every
                        // group. User groups are outside the settings merge, so these nulls
                        // persist.
                        userGroup.settingScreenPermissions.users.read = null;
                        userGroup.settingScreenPermissions.service.read = null;
                    }

                    // These fields are set to null before the merge. Because the merge ignores
                    // nulls, the merged settings take their values from the generated 2.02
                    // defaults wherever those defaults have them. The same holds for the
                    // settings-level printBatch cleared below.
                    newSettings.outputParam.msdOptions.csvParams.dataFormat = null;
                    newSettings.outputParam.msdOptions.pdfParams.dataFormat = null;
                    newSettings.outputParam.cifsOptions.csvParams.dataFormat = null;
                    newSettings.outputParam.cifsOptions.pdfParams.dataFormat = null;
                    newSettings.outputParam.csvFormatOptions = ApexZDriver.v200.Concretes.CsvFormatOptions.CreateDefault(isNewOutput, false, true, newInstrumentConfig.Settings.displayParam.decimalMark);
                    newSettings.outputParam.pdfFormatOptions = ApexZDriver.v200.Concretes.PdfFormatOptions.CreateDefault(isNewOutput, false, false, newInstrumentConfig.Settings.displayParam.decimalMark);

                    if (newSettings.outputParam != null)
                    {
                        newSettings.outputParam.printOptions.printBatch = null;
                        newSettings.outputParam.printOptions.printDataTags = new System.Collections.ObjectModel.ObservableCollection<PrintOptionsDataTag>();
                    }

                    IInstrumentSettingsBase configDefaultSettings;
                    using (MemoryStream memoryStream = new MemoryStream(InstrumentConfigExt.GenerateNewConfig(InstrumentConfigExt.GetConfigType(newInstrumentConfig), "2.02")))
                    {
                        configDefaultSettings = ((ApexZDriver.v220.Concretes.InstrumentConfig)GetInstrumentConfig(memoryStream)).Settings;
                    }

                    JObject jsonSettingsMergeObject = JObject.Parse(JsonConvert.SerializeObject(configDefaultSettings));
                    if (newSettings != null)
                    {
                        jsonSettingsMergeObject.Merge(JObject.Parse(JsonConvert.SerializeObject(newSettings)), new JsonMergeSettings
                        {
                            MergeArrayHandling = MergeArrayHandling.Replace
                        });
                    }

                    // After this line both the config and the local newSettings refer to the
                    // merged settings object.
                    newInstrumentConfig.Settings = newSettings = jsonSettingsMergeObject.ToObject<ApexZDriver.v220.Concretes.InstrumentSettings>();

                    newInstrumentConfig.Validation.Version = "2.02";

                    oldInstrumentConfig = newInstrumentConfig;
                }
            }

            // 2.02 -> 2.03
            if (oldInstrumentConfig is ApexZDriver.v220.Concretes.InstrumentConfig oldInstrumentConfigV202)
            {
                // Only the v230 target runs this last step. It does no default-settings merge and
                // sets each new field explicitly.
                if (typeof(T) == typeof(ApexZDriver.v230.Concretes.InstrumentConfig))
                {
                    var newInstrumentConfig = JsonConvert.DeserializeObject<ApexZDriver.v230.Concretes.InstrumentConfig>(JsonConvert.SerializeObject(oldInstrumentConfigV202));

                    // Environmental alarm defaults are added both to presets and to every manual
                    // preset inside recipes.
                    foreach (var preset in newInstrumentConfig.Presets)
                    {
                        preset.environmentalAlarmParam = ApexZDriver.v200.Concretes.AlarmParam.CreateDefaultEnvironmentalAlarmParam();
                    }

                    foreach (var recipe in newInstrumentConfig.Recipes)
                    {
                        // Recipe and certification output parameters are rebuilt for 2.03,
                        // replacing the CSV and PDF options the previous step had set.
                        recipe.outputParam = ApexZDriver.v230.Concretes.InstrumentSettingsOutputParam.CreateDefault(true, false, false, newInstrumentConfig.Settings.displayParam.decimalMark);
                        foreach (var manualPreset in recipe.manualPresets)
                        {
                            manualPreset.environmentalAlarmParam = ApexZDriver.v200.Concretes.AlarmParam.CreateDefaultEnvironmentalAlarmParam();
                        }
                    }

                    foreach (var certification in newInstrumentConfig.Certifications)
                    {
                        certification.outputParam = ApexZDriver.v230.Concretes.InstrumentSettingsOutputParam.CreateDefault(true, false, false, newInstrumentConfig.Settings.displayParam.decimalMark);
                    }

                    // Grants the four 2.03 permissions to every existing group. The group builders
                    // do the same when called with includeVersion23Properties set.
                    foreach (var userGroup in newInstrumentConfig.UserGroups)
                    {
                        userGroup.dataRecordScreenPermissions.exportDataRecords.networkPrint = new ApexZDriver.v210.Concretes.UserGroupPermission() { execute = true };
                        userGroup.dataReportScreenPermissions.exportDataReports.networkPrint = new ApexZDriver.v210.Concretes.UserGroupPermission() { execute = true };
                        userGroup.dataReportScreenPermissions.filterAuditTrails = new ApexZDriver.v210.Concretes.UserGroupPermission() { execute = true };
                        userGroup.dataReportScreenPermissions.setAuditTrailComments = new ApexZDriver.v210.Concretes.UserGroupPermission() { execute = true };
                    }

                    var newSettings = newInstrumentConfig.Settings;

                    bool isNewOutput = InstrumentConfigExt.GetConfigType(newInstrumentConfig) == ApexConfigType.ApexZ3Standard;
                    // The settings output block is replaced whole instead of being edited field by
                    // field. NTP is left disabled, with an empty server, drift allowance 5 and
                    // poll interval 64.
                    newSettings.outputParam = ApexZDriver.v230.Concretes.InstrumentSettingsOutputParam.CreateDefault(true, isNewOutput, true, newInstrumentConfig.Settings.displayParam.decimalMark);
                    newSettings.dateTimeParam.ntpEnable = false;
                    newSettings.dateTimeParam.ntpServer = string.Empty;
                    newSettings.dateTimeParam.ntpDriftAllowed = 5;
                    newSettings.dateTimeParam.ntpPollInterval = 64;
                    newSettings.auditTrailParam = ApexZDriver.v230.Concretes.AuditTrailParam.CreateDefault();
                    newSettings.networkPrinterParam = ApexZDriver.v230.Concretes.NetworkPrinterParam.CreateDefault();

                    newInstrumentConfig.Validation.Version = "2.03";

                    oldInstrumentConfig = newInstrumentConfig;
                }
            }

            // Returns the last step's result, or the source unchanged when no step matched.
            return (T)oldInstrumentConfig;
        }

        /// <summary>
        /// Downloads a config without migrating standard versions. v101 configs are converted to
        /// the v200 form, so callers always get an IInstrumentConfigWithName, and all others are
        /// returned as received. Returns null without connecting when the firmware version is
        /// missing or unparsable.
        /// </summary>
        public static async Task<IInstrumentConfigWithName> GetInstrumentConfig(AutoDiscoverResponse autoDiscoverResponse)
        {
            Version firmwareVersion = autoDiscoverResponse?.Firmware.GetVersion();
            if (firmwareVersion == null)
            {
                return null;
            }

            IApexZInstrumentBase apexZInstrument = await ApexFactory.Connect(autoDiscoverResponse, true, 20000);

            IInstrumentConfigWithName instrumentConfig;
            if (apexZInstrument is ApexZDriver.v101.ApexZInstrument apexZ3)
            {
                ApexZDriver.v101.Concretes.InstrumentConfig instrumentConfigOld = await apexZ3.GetConfig(0, false);
                ApexZDriver.v101.Concretes.InstrumentSettings instrumentSettings = await apexZ3.GetInstrumentSettings(0, false);
                // The downloaded settings go into the first migration step. If the v101 config
                // fails Convert's gates, this yields null.
                instrumentConfig = Convert<ApexZDriver.v200.Concretes.InstrumentConfig>(instrumentConfigOld, instrumentSettings);
            }
            else if (apexZInstrument is IApexZInstrumentWithStandardConcretes apexZ)
            {
                instrumentConfig = await apexZ.GetConfig(0, false);
            }
            else
            {
                throw new NotImplementedException($"We don't support downloading configuration from ApexZ version {firmwareVersion}");
            }

            await apexZInstrument.Close(true, true, false);

            return instrumentConfig;
        }

        /// <summary>
        /// Loads a file and names the config after it, so "Lab A.lscx" gives ConfigName "Lab A".
        /// Every failure returns null: a null argument, an unreadable file, a bad checksum or an
        /// unsupported version. Callers therefore cannot tell these cases apart.
        /// </summary>
        public static IInstrumentConfigBase GetInstrumentConfig(FileInfo fileInfo)
        {
            try
            {
                if (fileInfo == null)
                {
                    return null;
                }

                using (FileStream fileStream = fileInfo.OpenRead())
                {
                    IInstrumentConfigBase instrumentConfig = GetInstrumentConfig(fileStream);
                    // Configs that do not implement IInstrumentConfigWithName are returned without
                    // a name.
                    if (instrumentConfig is IInstrumentConfigWithName instrumentConfigWithName)
                    {
                        instrumentConfigWithName.ConfigName = Path.GetFileNameWithoutExtension(fileInfo.FullName);
                    }

                    return instrumentConfig;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Reverses SaveConfigToStream. It decompresses, reads all the text, trims away the
        /// trailing CRLF and splits off the last 8 characters as the checksum. Text shorter than 8
        /// characters makes Substring throw ArgumentOutOfRangeException.
        /// </summary>
        public static IInstrumentConfigBase GetInstrumentConfig(Stream stream)
        {
            using (XZInputStream xzInputStream = new XZInputStream(stream))
            using (StreamReader streamReader = new StreamReader(xzInputStream))
            {
                string instrumentConfigString = streamReader.ReadToEnd().Trim();
                string instrumentConfigStringWithoutChecksum = instrumentConfigString.Substring(0, instrumentConfigString.Length - 8);
                string checksum = instrumentConfigString.Substring(instrumentConfigString.Length - 8);

                // A mismatch throws before any JSON parsing, so edited content never reaches
                // deserialization.
                if (!LSDxFile.VerifyCheckSum(instrumentConfigStringWithoutChecksum, checksum))
                {
                    throw new System.Exception("Error: Configuration file has been manually modified");
                }

                return GetInstrumentConfig(instrumentConfigStringWithoutChecksum);
            }
        }

        /// <summary>
        /// Parses in two passes. The first reads the JSON as InstrumentConfigBase only to get the
        /// version, from Validation first and ValidationOld second. The second deserializes into
        /// the concrete type for that version.
        /// </summary>
        public static IInstrumentConfigBase GetInstrumentConfig(string configJson)
        {
            InstrumentConfigBase instrumentConfig = JsonConvert.DeserializeObject<InstrumentConfigBase>(configJson);
            string configVersion = instrumentConfig.Validation?.Version ?? instrumentConfig.ValidationOld?.Version;

            // A null version skips this check and is read as a v101 config further down.
            if (configVersion != null && string.CompareOrdinal(configVersion, Configuration.MaxSupportedConfigFileVersion) > 0)
            {
                throw new System.NotSupportedException("This application only supports LSCx file versions up to version " + Configuration.MaxSupportedConfigFileVersion);
            }

            // Versions must match exactly. One at or below the maximum but not listed here, such
            // as "2.0" or "1.50", reaches default and throws NotImplementedException.
            switch (configVersion)
            {
                case null:
                    return JsonConvert.DeserializeObject<ApexZDriver.v101.Concretes.InstrumentConfig>(configJson);
                case "2.00":
                    return JsonConvert.DeserializeObject<ApexZDriver.v200.Concretes.InstrumentConfig>(configJson);
                case "2.01":
                    return JsonConvert.DeserializeObject<ApexZDriver.v210.Concretes.InstrumentConfig>(configJson);
                case "2.02":
                    return JsonConvert.DeserializeObject<ApexZDriver.v220.Concretes.InstrumentConfig>(configJson);
                case "2.03":
                    return JsonConvert.DeserializeObject<ApexZDriver.v230.Concretes.InstrumentConfig>(configJson);
                default:
                    throw new NotImplementedException($"Need to implement new ApexZ driver for lscx version {configVersion}");
            }
        }

        /// <summary>
        /// Rewrites a v200 config for the ApexZ50 model and returns early unless Model is "ApexZ3".
        /// The config needs at least two channel labels. Sample times are scaled by
        /// oldFlowRate/100, truncated, then increased by one. A flow of 28.316 with sampleTime 60
        /// gives 60 × 0.28316 = 16.99, which truncates to 16 and ends at 17.
        /// </summary>
        private static void ConvertFromApexZ3ToApexZ50(ApexZDriver.v200.Concretes.InstrumentConfig instrumentConfig)
        {
            if (instrumentConfig.Validation.Model != @"ApexZ3")
            {
                return;
            }

            instrumentConfig.Validation.Model = @"ApexZ50";
            instrumentConfig.Validation.ChannelLabels[0] = "0.5";
            instrumentConfig.Validation.ChannelLabels[1] = "0.7";

            double oldFlowRate = instrumentConfig.Validation.FlowRate;
            instrumentConfig.Validation.FlowRate = 100.0;
            double flowRateMultiplier = oldFlowRate / 100.0;

            // Sample parameters are collected from certifications, from every manual preset of
            // every recipe, and from presets. Null entries are skipped so they do not stop the
            // rescaling.
            foreach (var sampleParam in
                instrumentConfig.Certifications.Select(i => i.sampleParam)
                    .Concat(instrumentConfig.Recipes.SelectMany(i => i.manualPresets.Select(j => j.sampleParam)))
                    .Concat(instrumentConfig.Presets.Select(i => i.sampleParam))
                    .Where(i => i != null))
            {
                sampleParam.sampleTime = (int)(sampleParam.sampleTime * flowRateMultiplier) + 1;
            }
        }

        /// <summary>
        /// Inverse of the ApexZ50 rewrite, with the same label, flow and sample-time handling. A
        /// flow of 100 with sampleTime 17 gives a multiplier of 100 / 28.316 ≈ 3.5316. That yields
        /// 17 × 3.5316 ≈ 60.04, which truncates to 60 and ends at 61.
        /// </summary>
        private static void ConvertFromApexZ50ToApexZ3(ApexZDriver.v200.Concretes.InstrumentConfig instrumentConfig)
        {
            if (instrumentConfig.Validation.Model != @"ApexZ50")
            {
                return;
            }

            instrumentConfig.Validation.Model = @"ApexZ3";
            instrumentConfig.Validation.ChannelLabels[0] = "0.3";
            instrumentConfig.Validation.ChannelLabels[1] = "0.5";

            double oldFlowRate = instrumentConfig.Validation.FlowRate;
            instrumentConfig.Validation.FlowRate = 28.316;
            double flowRateMultiplier = oldFlowRate / 28.316;

            foreach (var sampleParam in
                instrumentConfig.Certifications.Select(i => i.sampleParam)
                    .Concat(instrumentConfig.Recipes.SelectMany(i => i.manualPresets.Select(j => j.sampleParam)))
                    .Concat(instrumentConfig.Presets.Select(i => i.sampleParam))
                    .Where(i => i != null))
            {
                sampleParam.sampleTime = (int)(sampleParam.sampleTime * flowRateMultiplier) + 1;
            }
        }

        /// <summary>
        /// Builds the Administrator group, granting every permission set here, including editing
        /// users and service settings. CreateDefault starts the group number and priority at -1, so
        /// the caller must assign both, as the 2.01 migration does.
        /// </summary>
        public static ApexZDriver.v210.Concretes.UserGroup GetAdministratorPermissionLevel(bool includeVersion23Properties)
        {
            var adminPermissions = UserGroup.CreateDefault("Administrator", -1, -1, includeVersion23Properties);

            adminPermissions.mainScreenPermissions.startStop.execute = true;

            adminPermissions.mainScreenPermissions.dataRecordScreen.edit = true;

            adminPermissions.mainScreenPermissions.dataReportScreen.edit = true;

            adminPermissions.mainScreenPermissions.settingScreen.edit = true;

            adminPermissions.dataRecordScreenPermissions.filterDataRecords.execute = true;

            adminPermissions.dataRecordScreenPermissions.deleteAllDataRecords.execute = true;

            adminPermissions.dataRecordScreenPermissions.addTag.execute = true;

            adminPermissions.dataRecordScreenPermissions.addReport.execute = true;

            adminPermissions.dataRecordScreenPermissions.exportDataRecords.permission.execute = true;

            adminPermissions.dataRecordScreenPermissions.exportDataRecords.usb.execute = true;

            adminPermissions.dataRecordScreenPermissions.exportDataRecords.print.execute = true;

            adminPermissions.dataRecordScreenPermissions.exportDataRecords.cifs.execute = true;

            adminPermissions.dataReportScreenPermissions.filterDataReports.execute = true;

            adminPermissions.dataReportScreenPermissions.deleteAllDataReports.execute = true;

            adminPermissions.dataReportScreenPermissions.deleteDataReport.execute = true;

            adminPermissions.dataReportScreenPermissions.exportDataReports.permission.execute = true;

            adminPermissions.dataReportScreenPermissions.exportDataReports.usb.execute = true;

            adminPermissions.dataReportScreenPermissions.exportDataReports.print.execute = true;

            adminPermissions.dataReportScreenPermissions.exportDataReports.cifs.execute = true;

            adminPermissions.dataReportScreenPermissions.exportAuditTrails.permission.execute = true;

            adminPermissions.dataReportScreenPermissions.exportAuditTrails.usb.execute = true;

            adminPermissions.dataReportScreenPermissions.exportAuditTrails.cifs.execute = true;

            adminPermissions.settingScreenPermissions.sampleParam.permission.edit = true;

            adminPermissions.settingScreenPermissions.sampleParam.locations.edit = true;

            adminPermissions.settingScreenPermissions.sampleParam.presets.edit = true;

            adminPermissions.settingScreenPermissions.sampleParam.samplePlans.edit = true;

            adminPermissions.settingScreenPermissions.sampleParam.certifications.edit = true;

            adminPermissions.settingScreenPermissions.users.edit = true;

            adminPermissions.settingScreenPermissions.connectivity.permission.edit = true;

            adminPermissions.settingScreenPermissions.connectivity.ethernetWifi.edit = true;

            adminPermissions.settingScreenPermissions.connectivity.adCifsThirdParty.edit = true;

            adminPermissions.settingScreenPermissions.instrument.permission.edit = true;

            adminPermissions.settingScreenPermissions.instrument.time.edit = true;

            adminPermissions.settingScreenPermissions.instrument.audioVisual.edit = true;

            adminPermissions.settingScreenPermissions.instrument.options.edit = true;

            adminPermissions.settingScreenPermissions.instrument.output.edit = true;

            adminPermissions.settingScreenPermissions.instrument.configuration.execute = true;

            adminPermissions.settingScreenPermissions.service.edit = true;

            // With the flag set, CreateDefault must already have created these four permission
            // objects, because they are dereferenced here. Without the flag they are left as
            // CreateDefault made them.
            if (includeVersion23Properties)
            {
                adminPermissions.dataRecordScreenPermissions.exportDataRecords.networkPrint.execute = true;
                adminPermissions.dataReportScreenPermissions.exportDataReports.networkPrint.execute = true;
                adminPermissions.dataReportScreenPermissions.filterAuditTrails.execute = true;
                adminPermissions.dataReportScreenPermissions.setAuditTrailComments.execute = true;
            }

            return adminPermissions;
        }

        /// <summary>
        /// Builds the Power User group, which has the same grants as Administrator except that
        /// editing users is denied.
        /// </summary>
        public static ApexZDriver.v210.Concretes.UserGroup GetPowerUserPermissionLevel(bool includeVersion23Properties)
        {
            var powerUserPermissions = UserGroup.CreateDefault("Power User", -1, -1, includeVersion23Properties);

            powerUserPermissions.mainScreenPermissions.startStop.execute = true;

            powerUserPermissions.mainScreenPermissions.dataRecordScreen.edit = true;

            powerUserPermissions.mainScreenPermissions.dataReportScreen.edit = true;

            powerUserPermissions.mainScreenPermissions.settingScreen.edit = true;

            powerUserPermissions.dataRecordScreenPermissions.filterDataRecords.execute = true;

            powerUserPermissions.dataRecordScreenPermissions.deleteAllDataRecords.execute = true;

            powerUserPermissions.dataRecordScreenPermissions.addTag.execute = true;

            powerUserPermissions.dataRecordScreenPermissions.addReport.execute = true;

            powerUserPermissions.dataRecordScreenPermissions.exportDataRecords.permission.execute = true;

            powerUserPermissions.dataRecordScreenPermissions.exportDataRecords.usb.execute = true;

            powerUserPermissions.dataRecordScreenPermissions.exportDataRecords.print.execute = true;

            powerUserPermissions.dataRecordScreenPermissions.exportDataRecords.cifs.execute = true;

            powerUserPermissions.dataReportScreenPermissions.filterDataReports.execute = true;

            powerUserPermissions.dataReportScreenPermissions.deleteAllDataReports.execute = true;

            powerUserPermissions.dataReportScreenPermissions.deleteDataReport.execute = true;

            powerUserPermissions.dataReportScreenPermissions.exportDataReports.permission.execute = true;

            powerUserPermissions.dataReportScreenPermissions.exportDataReports.usb.execute = true;

            powerUserPermissions.dataReportScreenPermissions.exportDataReports.print.execute = true;

            powerUserPermissions.dataReportScreenPermissions.exportDataReports.cifs.execute = true;

            powerUserPermissions.dataReportScreenPermissions.exportAuditTrails.permission.execute = true;

            powerUserPermissions.dataReportScreenPermissions.exportAuditTrails.usb.execute = true;

            powerUserPermissions.dataReportScreenPermissions.exportAuditTrails.cifs.execute = true;

            powerUserPermissions.settingScreenPermissions.sampleParam.permission.edit = true;

            powerUserPermissions.settingScreenPermissions.sampleParam.locations.edit = true;

            powerUserPermissions.settingScreenPermissions.sampleParam.presets.edit = true;

            powerUserPermissions.settingScreenPermissions.sampleParam.samplePlans.edit = true;

            powerUserPermissions.settingScreenPermissions.sampleParam.certifications.edit = true;

            // This is the only entry in which the power-user set differs from the administrator
            // set.
            powerUserPermissions.settingScreenPermissions.users.edit = false;

            powerUserPermissions.settingScreenPermissions.connectivity.permission.edit = true;

            powerUserPermissions.settingScreenPermissions.connectivity.ethernetWifi.edit = true;

            powerUserPermissions.settingScreenPermissions.connectivity.adCifsThirdParty.edit = true;

            powerUserPermissions.settingScreenPermissions.instrument.permission.edit = true;

            powerUserPermissions.settingScreenPermissions.instrument.time.edit = true;

            powerUserPermissions.settingScreenPermissions.instrument.audioVisual.edit = true;

            powerUserPermissions.settingScreenPermissions.instrument.options.edit = true;

            powerUserPermissions.settingScreenPermissions.instrument.output.edit = true;

            powerUserPermissions.settingScreenPermissions.instrument.configuration.execute = true;

            powerUserPermissions.settingScreenPermissions.service.edit = true;

            if (includeVersion23Properties)
            {
                powerUserPermissions.dataRecordScreenPermissions.exportDataRecords.networkPrint.execute = true;
                powerUserPermissions.dataReportScreenPermissions.exportDataReports.networkPrint.execute = true;
                powerUserPermissions.dataReportScreenPermissions.filterAuditTrails.execute = true;
                powerUserPermissions.dataReportScreenPermissions.setAuditTrailComments.execute = true;
            }

            return powerUserPermissions;
        }

        /// <summary>
        /// Builds the Operator group, which can start and stop, open the data screens, and filter,
        /// tag, report and export. It cannot delete records or reports, open the settings screen or
        /// edit any setting.
        /// </summary>
        public static ApexZDriver.v210.Concretes.UserGroup GetOperatorPermissionLevel(bool includeVersion23Properties)
        {
            var operatorPermissions = UserGroup.CreateDefault("Operator", -1, -1, includeVersion23Properties);

            operatorPermissions.mainScreenPermissions.startStop.execute = true;

            operatorPermissions.mainScreenPermissions.dataRecordScreen.edit = true;

            operatorPermissions.mainScreenPermissions.dataReportScreen.edit = true;

            // Blocking the settings screen agrees with the individual setting permissions below,
            // which are all denied as well.
            operatorPermissions.mainScreenPermissions.settingScreen.edit = false;

            operatorPermissions.dataRecordScreenPermissions.filterDataRecords.execute = true;

            operatorPermissions.dataRecordScreenPermissions.deleteAllDataRecords.execute = false;

            operatorPermissions.dataRecordScreenPermissions.addTag.execute = true;

            operatorPermissions.dataRecordScreenPermissions.addReport.execute = true;

            operatorPermissions.dataRecordScreenPermissions.exportDataRecords.permission.execute = true;

            operatorPermissions.dataRecordScreenPermissions.exportDataRecords.usb.execute = true;

            operatorPermissions.dataRecordScreenPermissions.exportDataRecords.print.execute = true;

            operatorPermissions.dataRecordScreenPermissions.exportDataRecords.cifs.execute = true;

            operatorPermissions.dataReportScreenPermissions.filterDataReports.execute = true;

            operatorPermissions.dataReportScreenPermissions.deleteAllDataReports.execute = false;

            operatorPermissions.dataReportScreenPermissions.deleteDataReport.execute = false;

            operatorPermissions.dataReportScreenPermissions.exportDataReports.permission.execute = true;

            operatorPermissions.dataReportScreenPermissions.exportDataReports.usb.execute = true;

            operatorPermissions.dataReportScreenPermissions.exportDataReports.print.execute = true;

            operatorPermissions.dataReportScreenPermissions.exportDataReports.cifs.execute = true;

            operatorPermissions.dataReportScreenPermissions.exportAuditTrails.permission.execute = true;

            operatorPermissions.dataReportScreenPermissions.exportAuditTrails.usb.execute = true;

            operatorPermissions.dataReportScreenPermissions.exportAuditTrails.cifs.execute = true;

            operatorPermissions.settingScreenPermissions.sampleParam.permission.edit = false;

            operatorPermissions.settingScreenPermissions.sampleParam.locations.edit = false;

            operatorPermissions.settingScreenPermissions.sampleParam.presets.edit = false;

            operatorPermissions.settingScreenPermissions.sampleParam.samplePlans.edit = false;

            operatorPermissions.settingScreenPermissions.sampleParam.certifications.edit = false;

            operatorPermissions.settingScreenPermissions.users.edit = false;

            operatorPermissions.settingScreenPermissions.connectivity.permission.edit = false;

            operatorPermissions.settingScreenPermissions.connectivity.ethernetWifi.edit = false;

            operatorPermissions.settingScreenPermissions.connectivity.adCifsThirdParty.edit = false;

            operatorPermissions.settingScreenPermissions.instrument.permission.edit = false;

            operatorPermissions.settingScreenPermissions.instrument.time.edit = false;

            operatorPermissions.settingScreenPermissions.instrument.audioVisual.edit = false;

            operatorPermissions.settingScreenPermissions.instrument.options.edit = false;

            operatorPermissions.settingScreenPermissions.instrument.output.edit = false;

            operatorPermissions.settingScreenPermissions.instrument.configuration.execute = false;

            operatorPermissions.settingScreenPermissions.service.edit = false;

            if (includeVersion23Properties)
            {
                operatorPermissions.dataRecordScreenPermissions.exportDataRecords.networkPrint.execute = true;
                operatorPermissions.dataReportScreenPermissions.exportDataReports.networkPrint.execute = true;
                operatorPermissions.dataReportScreenPermissions.filterAuditTrails.execute = true;
                operatorPermissions.dataReportScreenPermissions.setAuditTrailComments.execute = true;
            }

            return operatorPermissions;
        }

        /// <summary>
        /// Compares two groups by their permissions only. Names, numbers, priorities and member
        /// lists are ignored. The Administrator and Power User groups built above differ only in
        /// users.edit, so they compare unequal.
        /// </summary>
        public static bool IsPermissionEqualTo(this ApexZDriver.v210.Concretes.UserGroup userGroup1, ApexZDriver.v210.Concretes.UserGroup userGroup2)
        {
            // Reference equality covers the same instance and the case of two nulls, both true.
            // Exactly one null gives false.
            if (userGroup1 == userGroup2)
            {
                return true;
            }
            else if (userGroup1 == null || userGroup2 == null)
            {
                return false;
            }

            // Both anonymous objects have the same shape built from the same section properties,
            // so their JSON property order matches and equal strings mean equal permission values.
            var toCompare1 = new
            {
                userGroup1.mainScreenPermissions,
                userGroup1.dataRecordScreenPermissions,
                userGroup1.dataReportScreenPermissions,
                userGroup1.settingScreenPermissions
            };

            var toCompare2 = new
            {
                userGroup2.mainScreenPermissions,
                userGroup2.dataRecordScreenPermissions,
                userGroup2.dataReportScreenPermissions,
                userGroup2.settingScreenPermissions
            };

            // Any difference, including null versus a false flag in one section, changes the
            // serialized text and makes the result false.
            return JsonConvert.SerializeObject(toCompare1) == JsonConvert.SerializeObject(toCompare2);
        }
    }
}
