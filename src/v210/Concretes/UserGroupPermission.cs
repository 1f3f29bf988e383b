/*
 * Permission tree for a user group: UserGroupPermission holds three nullable flags, and the other
 * classes group these per screen and per export target. Almost every property initializer creates
 * a fresh object, so a new tree has no null branches except networkPrint, filterAuditTrails and
 * setAuditTrailComments, which UserGroup.CreateDefault fills only for file version 2.03.
 */
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v210.Concretes
{
    public class UserGroupPermission : ConcreteBase
    {
        /// <summary>
        /// read, edit and execute are bool?, so a permission can stay unset rather than false; a
        /// new instance has all three null.
        /// </summary>
        public bool? read { get; set; }

        public bool? edit { get; set; }

        public bool? execute { get; set; }
    }

    public class MainScreenPermissions : ConcreteBase
    {
        /// <summary>
        /// Each initializer makes its own instance, so changing startStop never touches
        /// dataRecordScreen.
        /// </summary>
        public UserGroupPermission startStop { get; set; } = new UserGroupPermission();

        public UserGroupPermission dataRecordScreen { get; set; } = new UserGroupPermission();

        public UserGroupPermission dataReportScreen { get; set; } = new UserGroupPermission();

        public UserGroupPermission settingScreen { get; set; } = new UserGroupPermission();
    }

    public class DataRecordScreenPermissions : ConcreteBase
    {
        public UserGroupPermission filterDataRecords { get; set; } = new UserGroupPermission();

        public UserGroupPermission deleteAllDataRecords { get; set; } = new UserGroupPermission();

        public UserGroupPermission addTag { get; set; } = new UserGroupPermission();

        public UserGroupPermission addReport { get; set; } = new UserGroupPermission();

        /// <summary>
        /// ExportPermissions adds print and networkPrint to the permission, usb and cifs slots it
        /// inherits.
        /// </summary>
        public ExportPermissions exportDataRecords { get; set; } = new ExportPermissions();
    }

    public class DataReportScreenPermissions : ConcreteBase
    {
        public UserGroupPermission filterDataReports { get; set; } = new UserGroupPermission();

        public UserGroupPermission deleteAllDataReports { get; set; } = new UserGroupPermission();

        public UserGroupPermission deleteDataReport { get; set; } = new UserGroupPermission();

        public ExportPermissions exportDataReports { get; set; } = new ExportPermissions();

        /// <summary>
        /// Uses the smaller ExportAuditTrailPermissions, so audit trail export has no print or
        /// networkPrint slot.
        /// </summary>
        public ExportAuditTrailPermissions exportAuditTrails { get; set; } = new ExportAuditTrailPermissions();

        /// <summary>
        /// This and setAuditTrailComments have no initializer and stay null unless set, as
        /// UserGroup.CreateDefault does when asked for the 2.03 properties.
        /// </summary>
        public UserGroupPermission filterAuditTrails { get; set; }

        public UserGroupPermission setAuditTrailComments { get; set; }
    }

    public class ExportAuditTrailPermissions : ConcreteBase
    {
        public UserGroupPermission permission { get; set; } = new UserGroupPermission();

        public UserGroupPermission usb { get; set; } = new UserGroupPermission();

        public UserGroupPermission cifs { get; set; } = new UserGroupPermission();
    }

    /// <summary>
    /// Inherits permission, usb and cifs, so an export block carries those three plus print and
    /// networkPrint.
    /// </summary>
    public class ExportPermissions : ExportAuditTrailPermissions
    {
        public UserGroupPermission print { get; set; } = new UserGroupPermission();

        /// <summary>
        /// Unlike print it has no initializer: null unless UserGroup.CreateDefault adds it for file
        /// version 2.03.
        /// </summary>
        public UserGroupPermission networkPrint { get; set; }
    }

    public class SettingScreenPermissions : ConcreteBase
    {
        /// <summary>
        /// Three of these five members are sub-trees that each hold their own permission entry
        /// beside their specific items.
        /// </summary>
        public SampleParamPermissions sampleParam { get; set; } = new SampleParamPermissions();

        public UserGroupPermission users { get; set; } = new UserGroupPermission();

        public ConnectivityPermissions connectivity { get; set; } = new ConnectivityPermissions();

        public InstrumentPermissions instrument { get; set; } = new InstrumentPermissions();

        public UserGroupPermission service { get; set; } = new UserGroupPermission();
    }

    public class SampleParamPermissions : ConcreteBase
    {
        /// <summary>
        /// permission sits beside locations, presets, samplePlans and certifications as a separate
        /// entry of its own.
        /// </summary>
        public UserGroupPermission permission { get; set; } = new UserGroupPermission();

        public UserGroupPermission locations { get; set; } = new UserGroupPermission();

        public UserGroupPermission presets { get; set; } = new UserGroupPermission();

        public UserGroupPermission samplePlans { get; set; } = new UserGroupPermission();

        public UserGroupPermission certifications { get; set; } = new UserGroupPermission();
    }

    public class ConnectivityPermissions : ConcreteBase
    {
        public UserGroupPermission permission { get; set; } = new UserGroupPermission();

        public UserGroupPermission ethernetWifi { get; set; } = new UserGroupPermission();

        public UserGroupPermission adCifsThirdParty { get; set; } = new UserGroupPermission();
    }

    public class InstrumentPermissions : ConcreteBase
    {
        /// <summary>
        /// As in the other groups, permission is its own entry, set apart from time, audioVisual,
        /// options, output and configuration.
        /// </summary>
        public UserGroupPermission permission { get; set; } = new UserGroupPermission();

        public UserGroupPermission time { get; set; } = new UserGroupPermission();

        public UserGroupPermission audioVisual { get; set; } = new UserGroupPermission();

        public UserGroupPermission options { get; set; } = new UserGroupPermission();

        public UserGroupPermission output { get; set; } = new UserGroupPermission();

        public UserGroupPermission configuration { get; set; } = new UserGroupPermission();
    }
}
