using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Authorization;
using Abp.Domain.Uow;
using Abp.Runtime.Session;
using AutoMapper;
using UiPath.Orchestrator.Application.Services;
using UiPath.Orchestrator.Application.Users;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.Database;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Application.Provisioning
{
    /// <summary>
    /// Provisions the users of a directory: a directory user who signs in through one of the
    /// tenant's directory groups becomes a user of the tenant, with what its groups allow. A
    /// provisioner of a kind of directory says how the user is read (GetUserDto).
    /// </summary>
    public abstract class DirectoryProvisioner : ModernProvisioner
    {
        private readonly IDirectoryObjectsAuditor _directoryObjectsAuditor;
        private readonly IDatabaseCommands _databaseCommands;
        private readonly IMapper _mapper;

        protected DirectoryProvisioner(
            IUserService userService,
            RobotsService robotsService,
            ProvisionerValidator validator,
            IDirectoryObjectsAuditor directoryObjectsAuditor,
            IUnitOfWorkManager unitOfWorkManager,
            IPermissionChecker permissionChecker,
            IDirectoryUserManager directoryUserManager,
            IDatabaseCommands databaseCommands,
            IPersonalWorkspaceService personalWorkspaceService,
            IAbpSession session,
            IPersonalWorkspaceFeatureChecker personalWorkspaceFeatureChecker,
            IMapper mapper)
            : base(userService, robotsService, validator, unitOfWorkManager, permissionChecker, personalWorkspaceService, session, personalWorkspaceFeatureChecker)
        {
            _directoryObjectsAuditor = directoryObjectsAuditor;
            DirectoryUserManager = directoryUserManager;
            _databaseCommands = databaseCommands;
            _mapper = mapper;
        }

        protected IDirectoryUserManager DirectoryUserManager { get; }

        /// <summary>
        /// The user of the directory user: the tenant's user of that name, or a new one made from
        /// its groups (null when none of its groups is the tenant's). A user of the tenant that
        /// was made by hand under that name becomes the directory user's. Provisioning one
        /// directory user runs one at a time.
        /// </summary>
        public async Task<UserDto> ProvisionUserAsync(DirectoryUserDto directoryUser)
        {
            await _databaseCommands.LockTransactionAsync($"DirectoryProvisioning.{directoryUser.Domain}.{directoryUser.Identifier}");

            var existing = await DirectoryUserManager.GetUserAsync(directoryUser.Domain, directoryUser.IdentityName);
            if (existing != null)
            {
                if (existing.Type == UserType.User)
                {
                    var localName = existing.UserName;
                    await DirectoryUserManager.ConvertToDirectoryUserAsync(existing, DirectoryUserManager.Protocol.GetLoginName(directoryUser.Domain, directoryUser.IdentityName));
                    await _directoryObjectsAuditor.UserMappedAsync(_mapper.Map<UserDto>(existing), localName);
                }

                return _mapper.Map<UserDto>(existing);
            }

            var groups = (await DirectoryUserManager.GetGroupsByUserIdentifierAsync(directoryUser.Domain, directoryUser.Identifier)).ToList();
            if (groups.Count == 0)
            {
                return null;
            }

            var userDto = await CreateUserAsync(GetUserDto(directoryUser, groups));
            await _directoryObjectsAuditor.UserProvisionedAsync(userDto, groups);
            return userDto;
        }

        public override async Task<UserDto> CreateUserAsync(UserDto userDto)
        {
            await Validator.ValidateUserChangeAsync(userDto);

            // The robot settings are kept before creation and restored afterwards, because the
            // created DTO replaces the input object.
            var attendedDto = userDto.RobotProvision;
            var unattendedDto = userDto.UnattendedRobot;

            userDto = await UserService.CreateAsync(userDto, true);
            userDto.RobotProvision = attendedDto;
            userDto.UnattendedRobot = unattendedDto;

            if (HasAttendedRobot(userDto)) await UpdateAttendedRobotAsync(userDto);
            if (HasUnattendedRobot(userDto)) await UpdateUnattendedRobotAsync(userDto);

            await SynchronizePersonalWorkspaceAsync(userDto, _directoryObjectsAuditor, false);

            return userDto;
        }

        public override async Task UpdateUserAsync(UserDto userDto)
        {
            await Validator.ValidateUserChangeAsync(userDto);
            await UserService.UpdateWithRolesAndOuAsync(userDto);

            if (HasAttendedRobot(userDto)) await UpdateAttendedRobotAsync(userDto);
            else await RemoveAttendedRobotAsync(userDto.Id);

            if (HasUnattendedRobot(userDto)) await UpdateUnattendedRobotAsync(userDto);
            else await RemoveUnattendedRobotAsync(userDto.Id);

            await SynchronizePersonalWorkspaceAsync(userDto, _directoryObjectsAuditor, false);
        }

        public override async Task ChangeUserStatusAsync(UserDto userDto, bool active)
        {
            await UserService.SetActiveAsync(userDto.Id, active);
            if (userDto.IsActive == active) return;

            userDto.IsActive = active;
            if (!HasAttendedRobot(userDto)) await RemoveAttendedRobotAsync(userDto.Id);
            if (!HasUnattendedRobot(userDto)) await RemoveUnattendedRobotAsync(userDto.Id);

            await SynchronizePersonalWorkspaceAsync(userDto, _directoryObjectsAuditor, false);
            await ClearProvisionSettingsAsync(userDto);
        }

        /// <summary>
        /// The user that the directory user is made into, from the groups it signs in through.
        /// </summary>
        protected abstract UserDto GetUserDto(DirectoryUserDto directoryUserDto, IEnumerable<UiUser> groups);

        /// <summary>
        /// A directory user has an attended robot when it is active, may open robot sessions and
        /// its robot settings are given.
        /// </summary>
        private static bool HasAttendedRobot(UserDto userDto) =>
            userDto.IsActive && userDto.MayHaveRobotSession && userDto.RobotProvision != null;

        private static bool HasUnattendedRobot(UserDto userDto) =>
            userDto.IsActive && userDto.MayHaveUnattendedSession && userDto.UnattendedRobot != null;
    }
}
