using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using UiPath.Orchestrator.Application.Dto.Robots;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.FeatureFlags;

namespace UiPath.Orchestrator.Application.Provisioning
{
    /// <summary>
    /// Base of the provisioners: creates, updates and (de)activates users and keeps their
    /// attended and unattended robots and their personal workspace in line with them. A
    /// provisioner says how a user's robots look (ToAttendedRobotDto, ToUnattendedRobotDto).
    /// The provisioners are registered by the application module's conventions.
    /// </summary>
    public abstract class ModernProvisioner : ITransientDependency
    {
        protected ModernProvisioner(
            IUserService userService,
            RobotsService robotsService,
            ProvisionerValidator validator,
            IUnitOfWorkManager unitOfWorkManager,
            IPermissionChecker permissionChecker,
            IPersonalWorkspaceService personalWorkspaceService,
            IAbpSession session,
            IPersonalWorkspaceFeatureChecker personalWorkspaceFeatureChecker)
        {
            UserService = userService;
            RobotsService = robotsService;
            Validator = validator;
            UnitOfWorkManager = unitOfWorkManager;
            PermissionChecker = permissionChecker;
            PersonalWorkspaceService = personalWorkspaceService;
            Session = session;
            PersonalWorkspaceFeatureChecker = personalWorkspaceFeatureChecker;
        }

        protected IUserService UserService { get; }
        protected RobotsService RobotsService { get; }
        protected ProvisionerValidator Validator { get; }
        protected IUnitOfWorkManager UnitOfWorkManager { get; }
        protected IPermissionChecker PermissionChecker { get; }
        protected IPersonalWorkspaceService PersonalWorkspaceService { get; }
        protected IAbpSession Session { get; }
        protected IPersonalWorkspaceFeatureChecker PersonalWorkspaceFeatureChecker { get; }

        public abstract Task<UserDto> CreateUserAsync(UserDto userDto);

        public abstract Task UpdateUserAsync(UserDto userDto);

        public abstract Task ChangeUserStatusAsync(UserDto userDto, bool active);

        /// <summary>
        /// The user's attended robot as it should be (robotDto is its robot now, or null), and
        /// what saving it takes.
        /// </summary>
        protected abstract RobotDto ToAttendedRobotDto(UserDto userDto, RobotDto robotDto, out RobotSyncAction action);

        protected abstract RobotDto ToUnattendedRobotDto(UserDto userDto, RobotDto robotDto, out RobotSyncAction action);

        protected async Task UpdateAttendedRobotAsync(UserDto userDto)
        {
            var robot = ToAttendedRobotDto(userDto, await RobotsService.GetUserRobotAsync(userDto.Id, true), out var action);
            await SaveRobotAsync(robot, action);
        }

        protected async Task UpdateUnattendedRobotAsync(UserDto userDto)
        {
            var robot = ToUnattendedRobotDto(userDto, await RobotsService.GetUserRobotAsync(userDto.Id, false), out var action);
            await SaveRobotAsync(robot, action);
        }

        protected Task RemoveAttendedRobotAsync(long userId) => RemoveRobotAsync(userId, true);

        protected Task RemoveUnattendedRobotAsync(long userId) => RemoveRobotAsync(userId, false);

        /// <summary>
        /// Gives the user its personal workspace when it may have one and has none. Without the
        /// tenant's personal workspace feature nothing is made, or, when asked to, the feature
        /// check throws. A new workspace is recorded by the auditor, when one is given.
        /// </summary>
        protected async Task SynchronizePersonalWorkspaceAsync(UserDto userDto, IDirectoryObjectsAuditor auditor, bool requireFeature)
        {
            if (requireFeature)
            {
                await PersonalWorkspaceFeatureChecker.EnsureFeatureEnabledAsync(Session.TenantId);
            }
            else if (!await PersonalWorkspaceFeatureChecker.IsPWFeatureEnabledAsync(Session.TenantId))
            {
                return;
            }

            var workspace = await PersonalWorkspaceService.SynchronizePersonalWorkspaceAsync(userDto);
            if (workspace != null && auditor != null)
            {
                await auditor.PersonalWorkspaceSynchronizedAsync(userDto, workspace);
            }
        }

        /// <summary>
        /// An inactive user keeps no robot provisioning: its robot settings, license type and
        /// robot sessions are dropped and saved.
        /// </summary>
        protected async Task ClearProvisionSettingsAsync(UserDto userDto)
        {
            if (userDto.IsActive)
            {
                return;
            }

            userDto.RobotProvision = null;
            userDto.UnattendedRobot = null;
            userDto.LicenseType = null;
            userDto.MayHaveRobotSession = false;
            userDto.MayHaveUnattendedSession = false;
            await UserService.UpdateWithRolesAndOuAsync(userDto);
        }

        private async Task SaveRobotAsync(RobotDto robot, RobotSyncAction action)
        {
            switch (action)
            {
                case RobotSyncAction.Create:
                    await RobotsService.CreateAsync(robot);
                    break;
                case RobotSyncAction.Update:
                    await RobotsService.UpdateAsync(robot);
                    break;
            }
        }

        private async Task RemoveRobotAsync(long userId, bool attended)
        {
            var robot = await RobotsService.GetUserRobotAsync(userId, attended);
            if (robot != null)
            {
                await RobotsService.DeleteAsync(robot.Id);
            }
        }
    }
}
