/*
 * Provisions locally defined users and keeps their robots and personal workspace in step with the
 * user record. Create and update validate first and write the user through the user service. They
 * then add, update or remove attended and unattended robots according to HasAttendedRobot and
 * HasUnattendedRobot, and finally sync the personal workspace. A status change writes the active
 * flag. Only when the flag really changes does it remove robots the user no longer qualifies for,
 * sync the workspace and clear provision settings.
 */
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Dto.Robots;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Provisioning
{
    public sealed class LocalProvisioner : ModernProvisioner
    {
        public LocalProvisioner(
            IUserService userService,
            RobotsService robotsService,
            ProvisionerValidator validator,
            IUnitOfWorkManager unitOfWorkManager,
            IPermissionChecker permissionChecker,
            IPersonalWorkspaceService personalWorkspaceService,
            IAbpSession session,
            IPersonalWorkspaceFeatureChecker personalWorkspaceFeatureChecker)
            : base(
                userService,
                robotsService,
                validator,
                unitOfWorkManager,
                permissionChecker,
                personalWorkspaceService,
                session,
                personalWorkspaceFeatureChecker)
        {
        }

        public override async Task<UserDto> CreateUserAsync(UserDto userDto)
        {
            await Validator.ValidateUserChangeAsync(userDto);

            var attendedDto = userDto.RobotProvision;
            var unattendedDto = userDto.UnattendedRobot;

            // The robot settings captured before the call are put back on the DTO returned by
            // CreateAsync, so the robot steps below use the caller's values together with the new
            // user id.
            userDto = await UserService.CreateAsync(userDto, true);
            userDto.RobotProvision = attendedDto;
            userDto.UnattendedRobot = unattendedDto;

            if (HasAttendedRobot(userDto)) await UpdateAttendedRobotAsync(userDto);
            if (HasUnattendedRobot(userDto)) await UpdateUnattendedRobotAsync(userDto);

            await SynchronizePersonalWorkspaceAsync(userDto, null, false);

            return userDto;
        }

        public override async Task UpdateUserAsync(UserDto userDto)
        {
            await Validator.ValidateUserChangeAsync(userDto);
            await UserService.UpdateWithRolesAndOuAsync(userDto);

            // Update also removes robots the user no longer qualifies for, which CreateUserAsync
            // never needs to do.
            if (HasAttendedRobot(userDto)) await UpdateAttendedRobotAsync(userDto);
            else await RemoveAttendedRobotAsync(userDto.Id);

            if (HasUnattendedRobot(userDto)) await UpdateUnattendedRobotAsync(userDto);
            else await RemoveUnattendedRobotAsync(userDto.Id);

            await SynchronizePersonalWorkspaceAsync(userDto, null, false);
        }

        public override async Task ChangeUserStatusAsync(UserDto userDto, bool active)
        {
            // The status is written before the comparison, so an unchanged status is still saved
            // but skips the robot and workspace cleanup.
            await UserService.SetActiveAsync(userDto.Id, active);

            if (userDto.IsActive == active) return;

            userDto.IsActive = active;

            // On deactivation both checks fail, so both robots are removed; on activation nothing
            // is removed and no robot is created here.
            if (!HasAttendedRobot(userDto)) await RemoveAttendedRobotAsync(userDto.Id);
            if (!HasUnattendedRobot(userDto)) await RemoveUnattendedRobotAsync(userDto.Id);

            await SynchronizePersonalWorkspaceAsync(userDto, null, false);
            await ClearProvisionSettingsAsync(userDto);
        }

        protected override RobotDto ToAttendedRobotDto(UserDto userDto, RobotDto robotDto, out RobotSyncAction action)
        {
            if (robotDto is null)
                robotDto = new RobotDto();

            var loginName = userDto.RobotProvision.UserName;

            // A blank login name becomes the user name if it already holds a backslash, otherwise
            // "autogen\" plus the user name. For example, "jdoe" gives "autogen\jdoe", while
            // "corp\jdoe" stays as it is.
            if (string.IsNullOrWhiteSpace(loginName))
                loginName = (userDto.UserName.Contains(@"\") ? userDto.UserName : @"autogen\" + userDto.UserName);

            // LicenseType.Value throws when null; HasAttendedRobot requires a license type before
            // this class starts an attended update.
            action = new RobotSync(robotDto).WithAttendedProperties(
                userDto.Id,
                userDto.LicenseType.Value,
                userDto.UserName,
                userDto.IsExternalLicensed,
                loginName,
                userDto.RobotProvision.ExecutionSettings).Action;

            return robotDto;
        }

        protected override RobotDto ToUnattendedRobotDto(UserDto userDto, RobotDto robotDto, out RobotSyncAction action)
        {
            if (robotDto is null)
                robotDto = new RobotDto();

            action = new RobotSync(robotDto).WithUnattendedProperties(
                userDto.Id,
                userDto.UserName,
                userDto.UnattendedRobot.UserName,
                userDto.UnattendedRobot,
                userDto.UnattendedRobot.ExecutionSettings).Action;

            return robotDto;
        }

        /// <summary>
        /// An attended robot needs a user-defined, active user who is allowed robot sessions and
        /// holds a license type; unattended robots need no license type.
        /// </summary>
        private bool HasAttendedRobot(UserDto userDto) =>
            UserType.UserDefined == userDto.Type &&
            userDto.IsActive &&
            userDto.MayHaveRobotSession &&
            userDto.LicenseType != null;

        private bool HasUnattendedRobot(UserDto userDto) =>
            UserType.UserDefined == userDto.Type &&
            userDto.IsActive &&
            userDto.MayHaveUnattendedSession;
    }
}
