/*
 * Settings holder for Windows authentication with no logic. It carries an enabled switch, a
 * domain, two auto-login flags, group cache lifetimes in hours, a fetch strategy name and a
 * convert-at-login flag.
 */
using UiPath.Orchestrator.Configuration; 
using UiPath.Orchestrator.DataContracts; 
using UiPath.Orchestrator.Resources.Enums; 

namespace UiPath.Orchestrator.Core.Authorization
{
    public class WindowsAuthSettings
    {
        public bool Enabled { get; set; }
        public string Domain { get; set; }
        public bool AutoLogin { get; set; }
        public bool ApiAutoLogin { get; set; }
        public int GroupMembershipCacheExpireHours { get; set; }
        public string GroupMembershipFetchStrategy { get; set; }
        public int AuthorizationGroupsCacheExpireHours { get; set; }
        public bool ConvertUsersAtLogin { get; set; }
    }
}
