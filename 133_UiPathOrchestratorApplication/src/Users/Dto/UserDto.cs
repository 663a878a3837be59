using System;
using System.Collections.Generic;
using Abp.Application.Services.Dto;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Users.Dto
{
    /// <summary>
    /// An orchestrator user, with what may be provisioned for it: its sessions, its attended
    /// robot (RobotProvision, under its license type), its unattended robot and its personal
    /// workspace.
    /// </summary>
    public class UserDto : EntityDto<long>
    {
        public Guid? Key { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
        public string FullName { get; set; }
        public string EmailAddress { get; set; }
        public UserType Type { get; set; }
        public bool IsActive { get; set; } = true;
        public UserProvisionType ProvisionType { get; set; }
        public IEnumerable<string> RolesList { get; set; }
        public bool MayHaveUserSession { get; set; }
        public bool MayHaveRobotSession { get; set; }
        public bool MayHaveUnattendedSession { get; set; }
        public bool MayHavePersonalWorkspace { get; set; }
        public bool RestrictToPersonalWorkspace { get; set; }

        /// <summary>
        /// The license type of the user's attended robot; none means no attended robot.
        /// </summary>
        public RobotType? LicenseType { get; set; }

        public bool IsExternalLicensed { get; set; }
        public AttendedRobotDto RobotProvision { get; set; }
        public UnattendedRobotDto UnattendedRobot { get; set; }
    }

    /// <summary>
    /// The attended robot of a user: the login it signs in with (when empty one is made from the
    /// user's name) and its execution settings.
    /// </summary>
    public class AttendedRobotDto
    {
        public string UserName { get; set; }
        public DynamicPropertiesDto ExecutionSettings { get; set; }
    }

    /// <summary>
    /// The unattended robot of a user: the login it runs jobs with and its execution settings.
    /// </summary>
    public class UnattendedRobotDto
    {
        public string UserName { get; set; }
        public DynamicPropertiesDto ExecutionSettings { get; set; }
    }
}
