/*
 * Mirrors directory users and groups into the local user store. ImportGroupAsync looks up a group
 * through the directory client, then for each member creates or updates a local user, assigns
 * roles and organization units, and saves. A member that fails is logged and skipped. The
 * FillDirectoryProperties overloads copy directory data onto a user and attach one external login
 * per provider, with user names built by the protocol. The lookup methods turn directory group
 * memberships into local group users through logins stored under GroupSID.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Abp.Authorization.Users;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.IdentityFramework;
using Abp.Runtime.Session;
using AutoMapper;
using Castle.Core.Logging;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Services.Alerts;
using UiPath.Orchestrator.Core.Services.Users;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.DirectoryService
{
    public class DirectoryUserManager : IDirectoryUserManager
    {
        /// <summary>
        /// Login provider name under which a group's directory identifier is stored; both group
        /// lookups search logins by this name.
        /// </summary>
        public const string GroupIdentityProviderName = "GroupSID";

        private readonly AlertSubscriptionsManager _alertSubscriptionsManager;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IAbpSession _session;
        private readonly UserManager _userManager;
        private readonly ILogger _logger;

        private readonly DirectorySettings _directorySettings;

        public DirectoryUserManager(
            AlertSubscriptionsManager alertSubscriptionsManager,
            IUnitOfWorkManager unitOfWorkManager,
            IDirectoryClient directoryClient,
            IDirectoryProtocol directoryProtocol,
            IAbpSession session,
            UserManager userManager,
            ILogger logger,
            IOptions<DirectorySettings> directorySettings)
        {
            Client = directoryClient;
            Protocol = directoryProtocol;

            _alertSubscriptionsManager = alertSubscriptionsManager;
            _unitOfWorkManager = unitOfWorkManager;
            _session = session;
            _userManager = userManager;

            _logger = logger;
            _directorySettings = directorySettings.Value;
        }

        public IDirectoryClient Client { get; }
        public IDirectoryProtocol Protocol { get; }

        public async Task ImportGroupAsync(string domain, string group, IEnumerable<string> roles, IEnumerable<long> organizationUnitIds)
        {
            // A missing group ends the import with NotFoundException before any user is touched.
            var groupInfo = await Client.GetGroupByNameAsync(domain, group) ?? throw new NotFoundException(ErrorCode.NotFoundError, LocalizableMessage.Create("EntityDoesNotExist", group));

            var directoryUsers = await Client.GetUsersByGroupAsync(groupInfo.Domain, groupInfo.Name);
            foreach (var directoryUser in directoryUsers)
            {
                try
                {
                    await CreateUserFromDirectoryAsync(directoryUser, roles, organizationUnitIds);
                    // Saving after each member, inside the try, means an error for one member is
                    // logged and the loop moves on to the next member.
                    await _unitOfWorkManager.Current.SaveChangesAsync();
                }
                catch (Exception e)
                {
                    // Errors are only logged, so the caller cannot tell which members failed.
                    _logger.Error($"Error importing AD user {directoryUser.IdentityName}.", e);
                }
            }
        }

        public async Task DecorateUserAsync(UiUser user, string domain, string name, UserType type)
        {
            // A type other than Group, User and DirectoryUser matches no case and leaves the user
            // unchanged.
            switch (type)
            {
                case UserType.Group:
                    var groupInfo = await Client.GetGroupByNameAsync(domain, name) ?? throw new NotFoundException(ErrorCode.NotFoundError, LocalizableMessage.Create("EntityDoesNotExist", name));
                    FillDirectoryProperties(user, groupInfo);
                    break;

                case UserType.User:
                case UserType.DirectoryUser:
                    var userInfo = await Client.GetUserByNameAsync(domain, name) ?? throw new NotFoundException(ErrorCode.NotFoundError, LocalizableMessage.Create("EntityDoesNotExist", name));
                    // The type is passed on so a DirectoryUser gets the protocol-built user name,
                    // while a plain User gets the raw identity name.
                    FillDirectoryProperties(user, userInfo, type);
                    break;
            }
        }

        public async Task<UiUser> GetUserAsync(string domain, string name)
        {
            // The stored user name is built from domain and name by the protocol, the same form
            // ConvertToDirectoryUserAsync writes.
            var userName = Protocol.GetUserName(domain, name);
            return await _userManager.GetByUsernameAsync(userName);
        }

        public async Task<IEnumerable<UiUser>> GetGroupsByUserIdentifierAsync(string domain, string identifier)
        {
            // Unlike GetGroupsByUserNameAsync, this passes the identifier list to the user manager
            // even when it is empty.
            var groups = (await Client.GetGroupsByUserIdentifierAsync(domain, identifier)).Select(x => x.Identifier).ToList();
            return await _userManager.GetByExternalLoginAsync(GroupIdentityProviderName, groups);
        }

        /// <summary>
        /// Return a collection of UiUser objects of type Group which have the specified user as a member.
        /// </summary>
        /// <param name="domain">The domain of the specified user.</param>
        /// <param name="name">The name of the specified user.</param>
        /// <returns>A collection of UiUser objects.</returns>
        public async Task<IEnumerable<UiUser>> GetGroupsByUserNameAsync(string domain, string name)
        {
            var groups = (await Client.GetGroupsByUserNameAsync(domain, name)).Select(x => x.Identifier).ToList();
            // A user who belongs to no directory group gets an empty result, and the user store is
            // not queried.
            return groups.Count == 0 ? Enumerable.Empty<UiUser>() : await _userManager.GetByExternalLoginAsync(GroupIdentityProviderName, groups);
        }

        public async Task ConvertToDirectoryUserAsync(UiUser user, string loginName)
        {
            // Only plain User accounts may be converted; groups and directory users throw.
            if(user.Type != UserType.User) throw new NotSupportedException("Cannot convert this type of user.");

            var (directoryName, userName) = Protocol.ParseLoginName(loginName);

            user.Type = UserType.DirectoryUser;
            user.UserName = Protocol.GetUserName(directoryName, userName);
            await _userManager.UpdateAsync(user);
        }

        private async Task CreateUserFromDirectoryAsync(DirectoryUserDto directoryUser, IEnumerable<string> roles, IEnumerable<long> organizationUnitIds)
        {
            // Existing users are matched by the raw identity name, the form CreateUserAsync stores
            // for UserType.User.
            var user = await _userManager.GetByUsernameAsync(directoryUser.IdentityName);

            if (user == null)
            {
                user = await CreateUserAsync(directoryUser);
            }
            else
            {
                await UpdateUserAsync(user, directoryUser);
            }

            // Roles and organization units are applied to new and updated users alike.
            await SetUserRightsAsync(user, roles, organizationUnitIds);
        }

        private async Task<UiUser> CreateUserAsync(DirectoryUserDto directoryUser)
        {
            // Imported users are created as UserType.User, not DirectoryUser.
            var user = new UiUser();
            FillDirectoryProperties(user, directoryUser, UserType.User);

            (await _userManager.CreateAsync(user)).CheckErrors();

            // This runs after CreateAsync and uses user.Id; the session must carry a tenant,
            // because .Value on a null TenantId throws InvalidOperationException.
            var subscriptions = AlertSubscriptionsManager.GetAllNotificationSubscriptions(user.Id, _session.TenantId.Value);
            await _alertSubscriptionsManager.CreateAsync(subscriptions);

            return user;
        }

        private async Task UpdateUserAsync(UiUser user, DirectoryUserDto directoryUser)
        {
            // An update resets Type to User and fills name fields only where they are blank.
            FillDirectoryProperties(user, directoryUser, UserType.User);
            (await _userManager.UpdateAsync(user, null, null)).CheckErrors();
        }

        private async Task SetUserRightsAsync(UiUser user, IEnumerable<string> roles, IEnumerable<long> organizationUnitIds)
        {
            (await _userManager.SetRolesAsync(user, roles.ToArray())).CheckErrors();
            // A null organizationUnitIds leaves organization units as they are, while roles are
            // always set and must be non-null.
            if (organizationUnitIds != null) await _userManager.SetOrganizationUnitsAsync(user, organizationUnitIds.ToArray());
        }

        private void FillDirectoryProperties(UiUser user, DirectoryUserDto directoryUser, UserType type)
        {
            // An existing non-blank value is kept: a Name of "Ann" stays even if the directory
            // says "Anna", while a blank Name with a null directory value becomes an empty string.
            string MakeValidValue(string existing, string update) => existing.IsNullOrWhiteSpace() ? update ?? string.Empty : existing;

            user.Type = type;
            user.UserName = type == UserType.User ? directoryUser.IdentityName : Protocol.GetUserName(directoryUser);
            user.Name = MakeValidValue(user.Name, directoryUser.FirstName);
            user.Surname = MakeValidValue(user.Surname, directoryUser.LastName);
            user.EmailAddress = MakeValidValue(user.EmailAddress, directoryUser.Email);
            if (_directorySettings.IntegrationEnabled)
            {
                // With integration on, the identifier must parse as a GUID and becomes the user
                // key; otherwise ArgumentException is thrown after the name fields have already
                // changed.
                if (!Guid.TryParse(directoryUser.Identifier, out var key)) throw new ArgumentException($"Directory user has in invalid identifier {directoryUser.Identifier}.");
                user.Key = key;
            }

            AddDirectoryLogin(user, "Windows", directoryUser.Identifier);
        }

        private void FillDirectoryProperties(UiUser user, DirectoryGroupDto directoryGroup)
        {
            // Groups overwrite every field, unlike users, and keep surname and email empty.
            user.Type = UserType.Group;
            user.UserName = Protocol.GetUserName(directoryGroup);
            user.Name = directoryGroup.Name;
            user.Surname = string.Empty;
            user.EmailAddress = string.Empty;
            AddDirectoryLogin(user, GroupIdentityProviderName, directoryGroup.Identifier);
        }

        private void AddDirectoryLogin(UiUser user, string provider, string key)
        {
            // A missing login list is created; if a login for this provider already exists
            // (compared case-insensitively), it is kept even when its key differs.
            if (user.Logins == null)
            {
                user.Logins = new List<UserLogin>();
            }
            else if (user.Logins.Any(x => string.Equals(x.LoginProvider, provider, StringComparison.OrdinalIgnoreCase)))
            {
                return;
            }

            // The tenant comes from the current unit of work first, then from the session; with
            // neither, as on the host, this throws.
            int tenantId = _unitOfWorkManager.Current?.GetTenantId() ?? _session.TenantId ?? throw new NotSupportedException("Not supported for Host.");
            var login = new UserLogin()
            {
                TenantId = tenantId,
                LoginProvider = provider,
                ProviderKey = key
            };

            user.Logins.Add(login);
        }
    }
}
