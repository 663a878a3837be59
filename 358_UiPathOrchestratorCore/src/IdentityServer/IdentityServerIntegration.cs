/*
 * Forwards Orchestrator user, tenant, setting, robot and message-template changes to an Identity
 * Server by building command objects from local entities and sending them through the generated
 * API client, passing the current cancellation token on each request. User, tenant, setting and
 * template operations are gated on Configuration.OnPremEnabled, while robot operations are gated
 * on Configuration.Enabled. When the gate is off, a method returns early, yielding Success or an
 * empty page where a result is expected. Every delete swallows NotFoundException, so a record
 * already missing on the server counts as done. The robot client map is fetched lazily and shared
 * by all robot calls on the same instance.
 */
using Abp.Authorization.Users;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Runtime.Session;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Nito.AsyncEx;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Client;
using UiPath.IdentityServer.Client.Models;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Helpers;
using UiPath.Orchestrator.Core.IdentityServer.Interfaces;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Resources.Extensions;

namespace UiPath.Orchestrator.Core.IdentityServer
{
    public class IdentityServerIntegration : IIdentityServerClient, IIdentityServerUserClient, IIdentityServerTenantClient, IIdentityServerSettingClient, IIdentityServerRobotClient, IIdentityServerMessageTemplateClient
    {
        private readonly ITenantCache _tenantCache;
        private readonly IAbpSession _abpSession;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        /// <summary>
        /// Holds the well-known client map from the server; with RetryOnFailure a failed fetch is
        /// not kept, so the next await starts a fresh request, while a successful result is reused
        /// for the life of this instance.
        /// </summary>
        private readonly AsyncLazy<Dictionary<string, string>> _robotClients;

        public IdentityServerIntegration(
            IdentityServerClient identityServerClient,
            IOptions<IdentityServerConfiguration> identityServerConfiguration,
            ITenantCache tenantCache,
            IAbpSession abpSession,
            IUnitOfWorkManager unitOfWorkManager)
        {
            Configuration = identityServerConfiguration.Value;
            Api = identityServerClient.Api;
            _tenantCache = tenantCache;
            _abpSession = abpSession;
            _unitOfWorkManager = unitOfWorkManager;
            // No request is made here; GetRobotClientsAsync first runs when something awaits the
            // lazy value.
            _robotClients = new AsyncLazy<Dictionary<string, string>>(GetRobotClientsAsync, AsyncLazyFlags.RetryOnFailure);
        }

        public IdentityServerConfiguration Configuration { get; }

        private IIdentityServerApi Api { get; }

        private static readonly NLog.ILogger Logger = LogManager.GetLogger("IdentityServerIntegration");
        /// <summary>
        /// Only user logins whose provider equals "Windows" exactly (ordinal, case-sensitive
        /// comparison) are copied into a new Identity Server user.
        /// </summary>
        private static readonly string[] LoginProviders = new[] { "Windows" };

        public async Task DeleteIdentityServerUserAsync(UiUser user)
        {
            // Non-individual user types never exist on the server, so they are skipped the same
            // way as a disabled integration.
            if (!Configuration.OnPremEnabled || !user.Type.IsIndividual())
            {
                Logger.Debug("Skipping deletion of user {user} with type {userType} from Identity Server. The integration enabled flag is set to {enabledFlag}", user.UserName, user.Type, Configuration.OnPremEnabled);
                return;
            }

            try
            {
                // A NotFoundException here means the user is already absent remotely, which is
                // treated as a successful delete.
                await AutorestClientHelpers.InvokeMethodAsync(() => Api.User.DeleteWithHttpMessagesAsync(user.Key, null, UiCancellationTokenProvider.Current));
            }
            catch (NotFoundException) { }
        }

        public async Task BulkDeleteIdentityServerUsersAsync(IEnumerable<UiUser> users, int tenantId)
        {
            if (!Configuration.OnPremEnabled)
            {
                Logger.Debug("Skipping deletion of users {userIds} from Identity Server. The integration enabled flag is set to {enabledFlag}", users.Select(usr => usr.Id), Configuration.OnPremEnabled);
                return;
            }

            // The filter is deferred and runs when UserIds is built; with three users of which two
            // are individual, UserIds holds two keys, and if none qualify the request is still
            // sent with an empty list.
            var applicableUsers = users.Where(usr => usr.Type.IsIndividual());
            // The tenant key becomes the partition id; a key that does not parse as a GUID is sent
            // as a null PartitionGlobalId.
            var tenant = (UiTenantCacheItem)_tenantCache.Get(tenantId);
            var command = new BulkSoftDeleteCommand
            {
                PartitionGlobalId = GetGuidOrNull(tenant.Key),
                UserIds = applicableUsers.Select<UiUser, Guid?>((UiUser user) => user.Key).ToList()
            };

            try
            {
                await AutorestClientHelpers.InvokeMethodAsync(() => Api.User.BulkDeleteWithHttpMessagesAsync(command, null, UiCancellationTokenProvider.Current));
            }
            catch (NotFoundException) { }
        }

        public async Task<LocalizedIdentityResult> ChangePasswordIdentityServerUserAsync(UiUser user, string currentPassword, string newPassword)
        {
            if (!Configuration.OnPremEnabled || !user.Type.IsIndividual())
            {
                Logger.Debug("Skipping change password for user {user} with type {userType} in Identity Server. The integration enabled flag is set to {enabledFlag}", user.UserName, user.Type, Configuration.OnPremEnabled);
                return LocalizedIdentityResult.Success;
            }
            
            var command = new ChangeUserPasswordCommand { OldPassword = currentPassword, NewPassword = newPassword };
            // The server's answer is not thrown as an error but handed to
            // LocalizedIdentityResult.From, which turns it into the result returned to the caller.
            var changePasswordResult = await AutorestClientHelpers.InvokeMethodAsync(() => Api.User.ChangePasswordWithHttpMessagesAsync(user.Key, command, null, UiCancellationTokenProvider.Current), false);

            return LocalizedIdentityResult.From(changePasswordResult, user);
        }

        public async Task<LocalizedIdentityResult> CreateIdentityServerUserAsync(UiUser user, string tenantKey)
        {
            if (!Configuration.OnPremEnabled || !user.Type.IsIndividual())
            {
                Logger.Debug("Skipping creation of user {user} with type {userType} in Identity Server. The integration enabled flag is set to {enabledFlag}", user.UserName, user.Type, Configuration.OnPremEnabled);
                return LocalizedIdentityResult.Success;
            }

            // With no tenant key supplied, the tenant is taken from the current unit of work if
            // one is active, otherwise from the session, and its key is looked up in the tenant
            // cache.
            if (string.IsNullOrEmpty(tenantKey))
            {
                var tenantId = _unitOfWorkManager.Current?.GetTenantId() ?? _abpSession.GetTenantId();
                var tenant = (UiTenantCacheItem)_tenantCache.Get(tenantId);
                tenantKey = tenant.Key;
            }

            // If user.Logins is null, logins stays null and the command carries no logins; from
            // logins "Windows" and another provider, only the Windows entry is sent.
            var logins = user.Logins?.Where(x => LoginProviders.Contains(x.LoginProvider)).Select(x => new CreateUserLoginCommand
            {
                LoginProvider = x.LoginProvider,
                ProviderKey = x.ProviderKey,
            }).ToList();
            var command = new CreateUserCommand
            {
                Id = user.Key,
                UserName = user.UserName,
                Email = user.EmailAddress,
                Name = user.Name,
                Surname = user.Surname,
                Password = user.Password,
                PartitionGlobalId = GetGuidOrNull(tenantKey),
                Type = (UiPath.IdentityServer.Client.Models.UserType)user.Type,
                BypassBasicAuthRestriction = user.BypassBasicAuthRestriction,
                UserLogins = logins
            };
            var createResult = await AutorestClientHelpers.InvokeMethodAsync(() => Api.User.CreateUserWithHttpMessagesAsync(command, null, UiCancellationTokenProvider.Current), false);

            return LocalizedIdentityResult.From(createResult, user);
        }

        public async Task<LocalizedIdentityResult> UpdateIdentityServerUserAsync(UiUser user, string password)
        {
            if (!Configuration.OnPremEnabled || !user.Type.IsIndividual())
            {
                Logger.Debug("Skipping the update for user {user} with type {userType} in Identity Server. The integration enabled flag is set to {enabledFlag}", user.UserName, user.Type, Configuration.OnPremEnabled);
                return LocalizedIdentityResult.Success;
            }
            
            // Only these profile fields and the supplied password are sent; the user name and
            // partition are not part of an update.
            var command = new UpdateUserCommand
            {
                IsActive = user.IsActive,
                Surname = user.Surname,
                Name = user.Name,
                Email = user.EmailAddress,
                Password = password,
                BypassBasicAuthRestriction = user.BypassBasicAuthRestriction,
            };
            var updateResult = await AutorestClientHelpers.InvokeMethodAsync(() => Api.User.UpdateWithHttpMessagesAsync(user.Key, command, null,  UiCancellationTokenProvider.Current), false);

            return LocalizedIdentityResult.From(updateResult, user);
        }

        public async Task<UserLoginAttemptDtoPagedResultDto> GetLoginAttemptsAsync(UiUser user, int? top = null, int? skip = null, string sortBy = null, bool? desc = null, DateTimeOffset? offset = null)
        {
            if (!Configuration.OnPremEnabled)
            {
                Logger.Debug("The Identity Server integration enabled flag is set to {enabledFlag}. Returning an empty list for user {userName}", Configuration.OnPremEnabled, user.UserName);
                // An empty page with a total count of 0 keeps callers' paging code working when
                // the integration is off.
                return new UserLoginAttemptDtoPagedResultDto(0, new List<UserLoginAttemptDto>());
            }

            // Login attempts are looked up by both the user key and the user's directory
            // identifier.
            var userSid = user.GetDirectoryIdentifier();
            // The offset is converted to UTC, so 10:00 at +02:00 is sent as 08:00.
            var since = offset?.UtcDateTime;
            // desc null sends no sort order, true sends Desc and false sends Asc.
            var sortOrder = desc == null ? (SortOrderDto?)null : (desc == true ? SortOrderDto.Desc : SortOrderDto.Asc);

            return await AutorestClientHelpers.InvokeMethodAsync(() => Api.UserLoginAttempt.GetLoginAttemptsWithHttpMessagesAsync(user.Key, userSid, top, skip, sortBy, sortOrder, since, null, UiCancellationTokenProvider.Current), false);
        }

        public async Task DeleteIdentityServerTenantAsync(UiTenant tenant)
        {
            if (!Configuration.OnPremEnabled)
                return;

            try
            {
                // Guid.Parse throws FormatException for a non-GUID key before any request is made,
                // unlike the GetGuidOrNull conversion used elsewhere.
                await AutorestClientHelpers.InvokeMethodAsync(() => Api.Tenant.DeleteTenantWithHttpMessagesAsync(Guid.Parse(tenant.Key), null, UiCancellationTokenProvider.Current));
            }
            catch (NotFoundException) { }
        }

        public async Task CreateIdentityServerTenantAsync(UiTenant tenant)
        {
            if (!Configuration.OnPremEnabled)
                return;

            var command = new CreateTenantCommand
            {
                Name = tenant.TenancyName,
                EnableBasicAuth = true,
                IsActive = tenant.IsActive,
                GlobalId = GetGuidOrNull(tenant.Key)
            };
            // The create-or-update endpoint is used, so calling this for a tenant that already
            // exists targets the same remote record rather than requiring a separate path.
            await AutorestClientHelpers.InvokeMethodAsync(() => Api.Tenant.CreateOrUpdateTenantWithHttpMessagesAsync(command, null,  UiCancellationTokenProvider.Current));
        }

        public async Task UpdateIdentityServerTenantAsync(UiTenant tenant)
        {
            if (!Configuration.OnPremEnabled)
                return;

            var command = new UpdateTenantCommand
            {
                EnableBasicAuth = true,
                IsActive = tenant.IsActive
            };
            await AutorestClientHelpers.InvokeMethodAsync(() => Api.Tenant.UpdateTenantWithHttpMessagesAsync(Guid.Parse(tenant.Key), command, null, UiCancellationTokenProvider.Current));
        }


        public async Task CreateOrUpdateIdentityServerSettingsAsync(IEnumerable<KeyValuePair<string, string>> settings, string tenantGlobalId, string userGlobalId)
        {
            if (!Configuration.OnPremEnabled)
            {
                return;
            }

            // Either id may fail to parse and is then sent as null; a null user id scopes the
            // settings to the tenant partition only.
            var command = new BulkCreateOrUpdateSettingsCommand()
            {
                PartitionGlobalId = GetGuidOrNull(tenantGlobalId),
                UserId = GetGuidOrNull(userGlobalId),
                Settings = settings.Select(x => new CreateOrUpdateSettingCommand { Key = x.Key, Value = x.Value }).ToList()
            };
            await AutorestClientHelpers.InvokeMethodAsync(() => Api.Setting.UpdateSettingsWithHttpMessagesAsync(command, null,  UiCancellationTokenProvider.Current));
        }

        public async Task CreateRobotAsync(string partitionKey, Guid robotUserKey, Guid robotKey)
        {
            // Robot calls check Enabled rather than OnPremEnabled, so they run under a different
            // switch from user and tenant calls.
            if (!Configuration.Enabled)
            {
                return;
            }

            // The client id comes from the cached well-known client map, and the robot key is sent
            // as its standard hyphenated GUID string as the secret.
            var command = new RobotClientSecretCommand
            {
                ClientId = await GetRobotS2SClientIdAsync(),
                PartitionGlobalId = GetGuidOrNull(partitionKey),
                RobotUserKey = robotUserKey,
                Secret = robotKey.ToString()
            };
            await AutorestClientHelpers.InvokeMethodAsync(() => Api.RobotProperties.CreateRobotPropertiesWithHttpMessagesAsync(command, null, UiCancellationTokenProvider.Current));
        }

        public async Task DeleteBulkRobotsAsync(Dictionary<string, Guid> robots)
        {
            if (!Configuration.Enabled)
            {
                return;
            }

            var command = new RobotPropertiesBulkDeleteCommand
            {
                ClientId = await GetRobotS2SClientIdAsync(),
                RobotUserProperties = robots.Select(x => new RobotPropertiesDeleteCommand { ClientSecret = x.Key, RobotUserKey = x.Value }).ToList()
            };
            try
            {
                await AutorestClientHelpers.InvokeMethodAsync(() => Api.RobotProperties.DeleteRobotPropertiesWithHttpMessagesAsync(command, null, UiCancellationTokenProvider.Current));
            }
            catch (NotFoundException) { }
        }

        public async Task<Dictionary<string, string>> GetRobotIdentityClientsAsync()
        {
            // Every caller receives the same dictionary instance held by the lazy value.
            return await _robotClients;
        }

        public async Task UpdateIdentityServerMessageTemplateAsync(string templateName, string newValue)
        {
            if (!Configuration.OnPremEnabled)
            {
                return;
            }

            // The template is read first because the update endpoint needs its server id; that id
            // must be present or reading Id.Value throws.
            var template = await Api.MessageTemplate.GetTemplateAsync(templateName);
            var command = new UpdateMessageTemplateCommand
            {
                Id = template.Id,
                Value = newValue,
            };
            await AutorestClientHelpers.InvokeMethodAsync(() => Api.MessageTemplate.UpdateTemplateWithHttpMessagesAsync(template.Id!.Value, command, null, UiCancellationTokenProvider.Current));
        }

        private async Task<Dictionary<string, string>> GetRobotClientsAsync()
        {
            var robotClientsSecret = await Api.Client.GetWellKnownClientsAsync(UiCancellationTokenProvider.Current);

            // Each value is turned into a string, and a null value stays null.
            return robotClientsSecret.ToDictionary(x => x.Key, x => x.Value?.ToString());
        }

        private async Task<string> GetRobotS2SClientIdAsync()
        {
            var clients = await GetRobotIdentityClientsAsync();

            // The dictionary indexer throws KeyNotFoundException if the server did not return a
            // "Robot.S2S" entry.
            return clients["Robot.S2S"];
        }

        private Guid? GetGuidOrNull(string input)
        {
            // A valid GUID string yields its Guid, while null, empty or malformed input such as
            // "abc" yields null instead of throwing.
            return Guid.TryParse(input, out var result) ? result : (Guid?)null;
        }
    }
}
