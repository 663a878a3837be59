/*
 * Turns directory (identity-based) users into the DTOs the DirectoryProvisioner base works with:
 * one UserDto built from a directory user and its groups, plus attended and unattended RobotDto
 * updates. Each robot method fills an existing RobotDto or a new one through RobotSync and hands
 * back the sync action that RobotSync reports. The directory protocol builds the robot's user name
 * from the domain and user name. Group rights are merged, so a session type is granted if any
 * group allows it.
 */
using Abp.Authorization;
using Abp.Domain.Uow;
using AutoMapper;
using System;
using System.Linq;
using UiPath.Orchestrator.Application.Dto.Robots;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.DataContracts;
using IAbpSession = Abp.Runtime.Session.IAbpSession;

namespace UiPath.Orchestrator.Application.Provisioning
{
    public sealed class IdentityDirectoryProvisioner : DirectoryProvisioner
    {
        public IdentityDirectoryProvisioner(
            IUserService userService,
            RobotsService robotsService,
            ProvisionerValidator validator,
            IDirectoryObjectsAuditor directoryObjectsAuditor,
            IUnitOfWorkManager unitOfWorkManager,
            IPermissionChecker permissionChecker,
            IDirectoryUserManager directoryUserManager,
            Core.Database.IDatabaseCommands databaseCommands,
            IPersonalWorkspaceService personalWorkspaceService,
            IAbpSession session,
            IPersonalWorkspaceFeatureChecker personalWorkspaceFeatureChecker,
            IMapper mapper)
            : base(
                userService,
                robotsService,
                validator,
                directoryObjectsAuditor,
                unitOfWorkManager,
                permissionChecker,
                directoryUserManager,
                databaseCommands,
                personalWorkspaceService,
                session,
                personalWorkspaceFeatureChecker,
                mapper)
        {
        }

        /// <summary>
        /// The attended login name comes from the user's robot provision settings and falls back to
        /// the protocol's login name when blank or whitespace. The license type falls back to the
        /// robot's current Type when the user has none. RobotProvision must be non-null here.
        /// </summary>
        protected override RobotDto ToAttendedRobotDto(UserDto userDto, RobotDto robotDto, out RobotSyncAction action)
        {
            if (robotDto is null)
                robotDto = new RobotDto();

            var userName = DirectoryUserManager.Protocol.GetUserName(userDto.Domain, userDto.UserName);
            var loginName = userDto.RobotProvision.UserName;

            if (string.IsNullOrWhiteSpace(loginName))
                loginName = DirectoryUserManager.Protocol.GetLoginName(userDto.Domain, userDto.UserName);

            action = new RobotSync(robotDto).WithAttendedProperties(
                userDto.Id,
                userDto.LicenseType ?? robotDto.Type,
                userName,
                userDto.IsExternalLicensed,
                loginName,
                userDto.RobotProvision.ExecutionSettings).Action;

            return robotDto;
        }

        /// <summary>
        /// Unlike the attended path, the login name is taken from the unattended settings as is,
        /// with no fallback, and UnattendedRobot must be non-null.
        /// </summary>
        protected override RobotDto ToUnattendedRobotDto(UserDto userDto, RobotDto robotDto, out RobotSyncAction action)
        {
            if (robotDto is null)
                robotDto = new RobotDto();

            var userName = DirectoryUserManager.Protocol.GetUserName(userDto.Domain, userDto.UserName);
            var loginName = userDto.UnattendedRobot.UserName;

            action = new RobotSync(robotDto).WithUnattendedProperties(
                userDto.Id,
                userName,
                loginName,
                userDto.UnattendedRobot,
                userDto.UnattendedRobot.ExecutionSettings).Action;

            return robotDto;
        }

        protected override UserDto GetUserDto(DirectoryUserDto directoryUserDto, System.Collections.Generic.IEnumerable<UiUser> groups)
        {
            // Aggregate without a seed throws InvalidOperationException on an empty sequence, so
            // at least one group is required. For example, one group allowing User and another
            // allowing Robot yields both flags.
            var groupSessions = groups.Select(x => x.AllowedSessions).Aggregate((x, y) => x | y);
            // Identifier must parse as a GUID or Guid.Parse throws FormatException. Unattended
            // sessions are never granted here, while a personal workspace is allowed if any group
            // allows it. The groups sequence is enumerated several times.
            return new UserDto
            {
                Key = Guid.Parse(directoryUserDto.Identifier),
                Domain = directoryUserDto.Domain,
                UserName = directoryUserDto.IdentityName,
                Type = UserType.Directory,
                MayHaveUserSession = groupSessions.HasFlag(SessionTypes.User),
                MayHaveRobotSession = groupSessions.HasFlag(SessionTypes.Robot),
                MayHaveUnattendedSession = false,
                MayHavePersonalWorkspace = groups.Any(x => x.MayHavePersonalWorkspace),
                RestrictToPersonalWorkspace = groups.All(x => x.RestrictToPersonalWorkspace),  // only restrict if all groups restrict to personal workspace
                ProvisionType = UserProvisionType.Automatic,
                RolesList = Array.Empty<string>(),
            };
        }
    }
}
