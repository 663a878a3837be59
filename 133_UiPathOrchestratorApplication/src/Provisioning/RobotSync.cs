using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Robots;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Provisioning
{
    /// <summary>
    /// What saving a provisioned robot takes: nothing, a new robot or a change of one.
    /// </summary>
    public enum RobotSyncAction
    {
        None,
        Create,
        Update,
    }

    /// <summary>
    /// Brings a user's robot in line with what the user is provisioned with, and tells what that
    /// takes (Action): a robot without an id is created, one whose values changed is updated.
    /// </summary>
    public class RobotSync
    {
        private readonly RobotDto _robot;

        public RobotSync(RobotDto robot)
        {
            _robot = robot;
        }

        public RobotSyncAction Action { get; private set; }

        /// <summary>
        /// An attended robot: of the user's license type, named by the user, floating across
        /// machines.
        /// </summary>
        public RobotSync WithAttendedProperties(long userId, RobotType licenseType, string userName, bool isExternalLicensed, string loginName, DynamicPropertiesDto executionSettings)
        {
            return With(userId, licenseType, RobotHostingType.Floating, userName, isExternalLicensed, loginName, executionSettings);
        }

        /// <summary>
        /// An unattended robot, named by the user and signing in with the given login.
        /// </summary>
        public RobotSync WithUnattendedProperties(long userId, string userName, string loginName, UnattendedRobotDto unattendedRobot, DynamicPropertiesDto executionSettings)
        {
            return With(userId, RobotType.Unattended, RobotHostingType.Floating, userName, false, loginName ?? unattendedRobot?.UserName, executionSettings);
        }

        private RobotSync With(long userId, RobotType type, RobotHostingType hostingType, string name, bool isExternalLicensed, string loginName, DynamicPropertiesDto executionSettings)
        {
            var changed = _robot.UserId != userId
                || _robot.Type != type
                || _robot.HostingType != hostingType
                || _robot.Name != name
                || _robot.IsExternalLicensed != isExternalLicensed
                || _robot.Username != loginName
                || !SameSettings(_robot.ExecutionSettings, executionSettings);

            _robot.UserId = userId;
            _robot.Type = type;
            _robot.HostingType = hostingType;
            _robot.Name = name;
            _robot.IsExternalLicensed = isExternalLicensed;
            _robot.Username = loginName;
            _robot.ExecutionSettings = executionSettings;

            Action = _robot.Id == 0 ? RobotSyncAction.Create : changed ? RobotSyncAction.Update : RobotSyncAction.None;
            return this;
        }

        private static bool SameSettings(DynamicPropertiesDto left, DynamicPropertiesDto right)
        {
            var a = left?.DynamicProperties ?? new Dictionary<string, object>();
            var b = right?.DynamicProperties ?? new Dictionary<string, object>();
            return a.Count == b.Count && a.All(p => b.TryGetValue(p.Key, out var value) && Equals(p.Value?.ToString(), value?.ToString()));
        }
    }
}
