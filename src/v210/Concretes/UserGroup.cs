/*
 * A user group with its number, priority, member ints and four screen permission trees.
 * CreateDefault builds one whose users list is empty and whose trees come from their constructors,
 * so every initialized permission starts as an empty UserGroupPermission with read, edit and
 * execute null.
 */
using System.Collections.ObjectModel;
using ApexZDriver.Communication.Concretes;

namespace ApexZDriver.v210.Concretes
{
    public class UserGroup : ConcreteBase
    {
        public string name { get; set; }

        public int userGroupNumber { get; set; }

        public int priority { get; set; }

        public ObservableCollection<int> users { get; set; }

        public string type { get; set; }

        public MainScreenPermissions mainScreenPermissions { get; set; }

        public DataRecordScreenPermissions dataRecordScreenPermissions { get; set; }

        public DataReportScreenPermissions dataReportScreenPermissions { get; set; }

        public SettingScreenPermissions settingScreenPermissions { get; set; }

        /// <param name="includeVersion23Properties">adds the permissions that file version 2.03 brings</param>
        public static UserGroup CreateDefault(string name, int userGroupNumber, int priority, bool includeVersion23Properties)
        {
            var userGroup = new UserGroup
            {
                name = name,
                userGroupNumber = userGroupNumber,
                priority = priority,
                users = new ObservableCollection<int>(),
                mainScreenPermissions = new MainScreenPermissions(),
                dataRecordScreenPermissions = new DataRecordScreenPermissions(),
                dataReportScreenPermissions = new DataReportScreenPermissions(),
                settingScreenPermissions = new SettingScreenPermissions()
            };

            // The four file version 2.03 slots have no initializer in their classes and stay null
            // unless this flag is set. The assignments rely on exportDataRecords and
            // exportDataReports already existing, which their property initializers ensure.
            if (includeVersion23Properties)
            {
                userGroup.dataRecordScreenPermissions.exportDataRecords.networkPrint = new UserGroupPermission();
                userGroup.dataReportScreenPermissions.exportDataReports.networkPrint = new UserGroupPermission();
                userGroup.dataReportScreenPermissions.filterAuditTrails = new UserGroupPermission();
                userGroup.dataReportScreenPermissions.setAuditTrailComments = new UserGroupPermission();
            }

            return userGroup;
        }
    }
}
