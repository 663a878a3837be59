/*
 * Answers directory searches and lookups for SCIM-provisioned users and groups by querying the
 * multi-tenant user store and the SCIM group membership store in one partition. InitializeAsync
 * parses the partition id from configuration JSON into _partitionId, which every later query
 * filters on, and throws when EnableScimGroupProvisioning is off for that partition; queries
 * before it run against partition 0. Each query opens its own service scope to obtain the stores,
 * and private mappers turn stored ApplicationUser records into directory contracts, with the
 * record's Type deciding user or group. ValidateConfigurationAsync checks a separate mapping
 * configuration and changes no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Duende.IdentityServer.Extensions;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Directory.SCIM;
using DirectoryUser = UiPath.IdentityServer.Directory.Abstractions.DataContracts.DirectoryUser;
using UiPath.Platform.Configuration.Abstractions;
using UiPath.Platform.Logging.Abstractions;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Application.FeatureFlags;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Infrastructure.Repositories;

namespace UiPath.IdentityServer.Directory.Azure
{
    public class ScimDirectoryAdapter : IDirectoryAdapter, IDirectoryAdapterConfiguration
    {
        private const int SearchSkip = 0;
        private readonly IUiPathLogger<IDirectoryAdapterConfiguration> _logger;
        /// <summary>
        /// Partition that every store query is scoped to; it is set only by InitializeAsync and
        /// stays 0 until then, which is why it is not readonly.
        /// </summary>
        private int _partitionId;
        private readonly string _sourceName;
        private readonly IServiceProvider _serviceProvider;

        public ScimDirectoryAdapter(IUiPathLogger<IDirectoryAdapterConfiguration> logger,
            IServiceProvider serviceProvider)
        {
            _logger = logger;
            // Identifier reported by GetAdapterInfo; the mappers write the same "scim" literal
            // instead of reading this field.
            _sourceName = "scim";
            _serviceProvider = serviceProvider;
        }

        /// <summary>
        /// Returns at most one page of SCIM users and groups matching the term. A null or empty
        /// term throws, and a filter without the Azure flag returns an empty list without touching
        /// the store.
        /// </summary>
        public async Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(string term,
            DirectorySourceFilter sourceFilter, int pageSize, CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(term))
            {
                throw new ArgumentException("Invalid search term.", nameof(term));
            }

            var result = new List<DirectoryEntityInfo>();

            // Stores are resolved from a fresh scope on each call because the adapter keeps only
            // the root provider; the scope is disposed when the search returns.
            using (var scope = _serviceProvider.CreateScope())
            {
                var multiTenantUserStore = scope.ServiceProvider.GetRequiredService<IMultiTenantUserStore>();
                var lookupNormalizer = scope.ServiceProvider.GetRequiredService<ILookupNormalizer>();

                // HasFlag matches any filter value that includes the Azure bit, not only Azure on
                // its own.
                if (sourceFilter.HasFlag(DirectorySourceFilter.Azure))
                {
                    _logger.LogDebug("Searching scim users and groups in partition {_partitionId} and matching value {term}", _partitionId.AsNotPii(), term.AsPii());
                    // The term is URL-decoded before normalization, so "ana%20lee" is normalized
                    // as "ana lee"; ResolveByNameAsync normalizes without decoding.
                    var normalizedTerm = lookupNormalizer.NormalizeName(WebUtility.UrlDecode(term));
                    // Skip is 0 and the take is pageSize - result.Count, which equals pageSize
                    // because result is still empty; both ScimUser and ScimGroup are requested, so
                    // one page can mix users and groups.
                    var users = await multiTenantUserStore.FindScimUsersByTermAsync(normalizedTerm, _partitionId, 0, pageSize - result.Count, new List<Infrastructure.Data.Enums.UserType>() { Infrastructure.Data.Enums.UserType.ScimUser, Infrastructure.Data.Enums.UserType.ScimGroup}, cancellationToken);
                    result.AddRange(users.Select(
                        x =>
                        {
                            return ToDirectoryEntityInfo(x);
                        }));
                }

                return result;
            }
        }

        public DirectoryAdapterInfo GetAdapterInfo()
        {
            return new DirectoryAdapterInfo() { Identifier = _sourceName };
        }

        /// <summary>
        /// Checks a SCIM mapping configuration without storing it; every failure surfaces as
        /// ArgumentException and success returns an already completed task.
        /// </summary>
        public Task ValidateConfigurationAsync(string configuration, CancellationToken token = default)
        {
            ScimExternalConfiguration mapping;
            try
            {
                mapping = JsonConvert.DeserializeObject<ScimExternalConfiguration>(
                    configuration);
            }
            catch(Exception ex)
            {
                // The parser's exception is kept as the inner exception.
                throw new ArgumentException("Failure to parse scim connection configuration", ex);
            }

            // Deserializing the JSON literal null yields null rather than throwing, so it is
            // rejected here.
            if (mapping == null)
            {
                throw new ArgumentException("Invalid mappings. Mapping is empty.");
            }


            // At least one user mapping must target "Identifier"; the comparison is ordinal and
            // case-sensitive, so "identifier" does not satisfy it.
            if (mapping.UserMappings == null || !mapping.UserMappings.Any(item =>
                item.InternalAttributeName == "Identifier"))
            {
                throw new ArgumentException("Invalid mappings. There must be one user mapping which maps an external attribute to an \"Identifier\" internal attribute.");
            }

            // Group mappings are optional, but when present, even as an empty list, one must
            // target "displayname"; an empty list fails because Any returns false.
            if (mapping.GroupMappings != null)
            {
                if (!mapping.GroupMappings.Any(item =>
                item.InternalAttributeName == "displayname"))
                {
                    throw new ArgumentException("Invalid mappings. There must be one group mapping which maps an external attribute to \"displayname\" internal attribute.");
                }
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Binds the adapter to a partition and has to run before the queries. _partitionId is
        /// assigned before the feature flag check, so it keeps the new value even when that check
        /// throws.
        /// </summary>
        public async Task InitializeAsync(string configuration, CancellationToken token = default)
        {
            ScimConfiguration mapping;
            try
            {
                mapping = JsonConvert.DeserializeObject<ScimConfiguration>(
                    configuration);
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Failure to parse scim configuration", ex);
            }

            _partitionId = mapping.PartitionId;

            using var scope = _serviceProvider.CreateScope();
            var partitionService = scope.ServiceProvider.GetRequiredService<IPartitionService>();
            var targetedFeatureFlagService = scope.ServiceProvider.GetRequiredService<ITargetedFeatureFlagService>();
            // The partition is loaded for its GlobalId, the key the EnableScimGroupProvisioning
            // flag is evaluated against; a disabled flag fails initialization with the
            // ScimDisabled error code.
            var partition = await partitionService.GetAsync(_partitionId);
            if (!targetedFeatureFlagService.IsFeatureEnabledForPartitionId("EnableScimGroupProvisioning", partition.GlobalId, false))
            {
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.UpdateFailed_ScimDisabled);
            }
        }

        public IEnumerable<ConfigurationEntry> GetConfiguration()
        {
            return Enumerable.Empty<ConfigurationEntry>();
        }

        /// <summary>
        /// Completes with a null result, not an empty sequence, so callers must check for null.
        /// </summary>
        public Task<IEnumerable<(Guid, string)>> GetGroupsFromClaimsAsync(IEnumerable<DirectoryClaim> claims)
            => Task.FromResult<IEnumerable<(Guid, string)>>(null);

        /// <summary>
        /// Looks up a SCIM record by Guid id. An empty id throws, a non-Guid id returns null, and
        /// only User and Group types are accepted; any other type throws.
        /// </summary>
        public async Task<DirectoryEntity> ResolveAsync(string entityId, DirectoryEntityType entityType,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(entityId))
            {
                throw new ArgumentException("Invalid Entity Id.", nameof(entityId));
            }

            if (!Guid.TryParse(entityId, out var id))
            {
                _logger.LogDebug("Entity Id {entityId} is not a Guid and cannot be resolved.", entityId.AsPii());
                return null;
            }

            _logger.LogDebug("Resolving entity of type {entityType} by Id {entityId} in partition {_partitionId}",
                entityType.AsNotPii(), entityId.AsPii(), _partitionId.AsNotPii());

            using var scope = _serviceProvider.CreateScope();
            {
                var multiTenantUserStore = scope.ServiceProvider.GetRequiredService<IMultiTenantUserStore>();
                // User and Group share one lookup by id, and the stored Type, not the requested
                // type, picks the result, so asking for a User by a group's id returns a
                // DirectoryGroup.
                if (entityType == DirectoryEntityType.User || entityType == DirectoryEntityType.Group)
                {
                    var directoryUser = await multiTenantUserStore.FindScimUserByIdAsync(id, _partitionId, cancellationToken);
                    if (directoryUser != null)
                    {
                        if (directoryUser.Type == Infrastructure.Data.Enums.UserType.ScimUser)
                        {
                            return ToDirectoryUser(directoryUser);
                        }

                        if (directoryUser.Type == Infrastructure.Data.Enums.UserType.ScimGroup)
                        {
                            return ToDirectoryGroup(directoryUser);
                        }

                        // A record found by id whose Type is neither ScimUser nor ScimGroup is
                        // logged and treated as not found.
                        _logger.LogError("Mismatch in SCIM UserType for Id {entityId} ", entityId.AsNotPii());

                        return null;
                    }

                    return null;
                }

                throw new ArgumentException($"Entity type {entityType} not supported.", nameof(entityType));
            }
        }

        /// <summary>
        /// Looks up by normalized name, restricting the store query to the one type that matches
        /// entityType, so a group's name requested as User returns null. Unlike SearchAsync, the
        /// name is not URL-decoded.
        /// </summary>
        public async Task<DirectoryEntity> ResolveByNameAsync(string entityName, DirectoryEntityType entityType,
            CancellationToken cancellationToken = default)
        {
            if (string.IsNullOrEmpty(entityName))
            {
                throw new ArgumentException("Invalid Entity Name.", nameof(entityName));
            }

            using var scope = _serviceProvider.CreateScope();
            {
                var multiTenantUserStore = scope.ServiceProvider.GetRequiredService<IMultiTenantUserStore>();
                var lookupNormalizer = scope.ServiceProvider.GetRequiredService<ILookupNormalizer>();
                var normalisedEntityName = lookupNormalizer.NormalizeName(entityName);

                _logger.LogDebug("Resolving entity of type {entityType} by Name {entityName} in partition {_partitionId}",
                entityType.AsNotPii(), entityName.AsPii(), _partitionId.AsNotPii());

                if (entityType == DirectoryEntityType.User)
                {
                    var directoryUser = await multiTenantUserStore.FindScimUserByNameAndPartitionAsync(normalisedEntityName, _partitionId, new List<Infrastructure.Data.Enums.UserType>() { Infrastructure.Data.Enums.UserType.ScimUser }, cancellationToken);
                    if (directoryUser != null)
                    {
                        return ToDirectoryUser(directoryUser);
                    }

                    return null;
                }

                if (entityType == DirectoryEntityType.Group)
                {
                    var directoryGroup = await multiTenantUserStore.FindScimUserByNameAndPartitionAsync(normalisedEntityName, _partitionId, new List<Infrastructure.Data.Enums.UserType>() { Infrastructure.Data.Enums.UserType.ScimGroup }, cancellationToken);
                    if (directoryGroup != null)
                    {
                        return ToDirectoryGroup(directoryGroup);
                    }

                    return null;
                }

                throw new ArgumentException($"Entity type {entityType} not supported.", nameof(entityType));
            }
        }

        /// <summary>
        /// Returns the ids of groups the user belongs to in the partition, narrowed to groupIds
        /// when any are given. Example: memberships {A, B} with groupIds [B, C] give [B]; null or
        /// empty groupIds give [A, B].
        /// </summary>
        public async Task<IEnumerable<string>> GetGroupIdsMembershipAsync(string userId, string[] groupIds, CancellationToken cancellationToken)
        {
            if (!Guid.TryParse(userId, out _))
            {
                throw new ArgumentException($"User Id {userId} is not a Guid", nameof(userId));
            }

            // Parsed up front so a non-Guid group id throws before any store query; null groupIds
            // stay null.
            IList<Guid> groupGuids = ToGuids(groupIds);

            // Null or empty groupIds do not stop the call; only the log level and message differ
            // from the filtered case.
            if (groupGuids.IsNullOrEmpty())
            {
                _logger.LogError("Getting group membership for user {userId} in partition {_partitionId}", userId.AsNotPii(), _partitionId.AsNotPii());
            }
            else
            {
                _logger.LogInformation("Getting group membership for user {userId} in partition {_partitionId} and groups (top 10 logged) {groupIds}", userId.AsNotPii(), _partitionId.AsNotPii(), string.Join(", " , groupIds.Take(10)).AsNotPii());
            }

            using var scope = _serviceProvider.CreateScope();
            var scimGroupMembershipStore = scope.ServiceProvider.GetRequiredService<IScimGroupMembershipStore>();
            // Guid.Parse cannot fail here because TryParse accepted userId above.
            var membersGroupIds = await scimGroupMembershipStore.GetGroupMembershipAsync(_partitionId, Guid.Parse(userId), cancellationToken);
            // Results come from Guid.ToString(), which is lowercase and hyphenated, so their text
            // may differ from the caller's groupIds. The filter calls List.Contains for each
            // membership, a linear scan of groupGuids.
            return (groupIds == null || !groupIds.Any()
                            ? membersGroupIds
                            : membersGroupIds.Where(member => groupGuids.Contains(member)))
                       .Select(g => g.ToString());
        }

        /// <summary>
        /// Any Type other than ScimUser maps to Group and "DirectoryGroup"; SearchAsync requests
        /// only ScimUser and ScimGroup records, so that branch sees only groups from it.
        /// </summary>
        private static DirectoryEntityInfo ToDirectoryEntityInfo(ApplicationUser user)
        {
            return new DirectoryEntityInfo
            {
                Source = "scim",
                Identifier = user.Id.ToString(),
                Type =
                        user.Type == Infrastructure.Data.Enums.UserType.ScimUser
                            ? DirectoryEntityType.User
                            : DirectoryEntityType.Group,
                IdentityName = user.UserName,
                DisplayName = user.DisplayName,
                Email = user.Email,
                DirectoryId = user.DirectoryId,
                ObjectType = (user.Type == Infrastructure.Data.Enums.UserType.ScimUser
                        ? "DirectoryUser"
                        : "DirectoryGroup")
            };
        }

        /// <summary>
        /// Name comes from DirectoryUsername, while the record's Name and Surname become FirstName
        /// and LastName.
        /// </summary>
        private static DirectoryEntity ToDirectoryUser(ApplicationUser user)
        {
            var result = new DirectoryUser
            {
                Source = "scim",
                Identifier = user.Id.ToString(),
                Name = user.DirectoryUsername,
                FirstName = user.Name,
                LastName = user.Surname,
                Email = user.Email,
                JobTitle = user.JobTitle,
                Department = user.Department,
                City = user.City,
                CompanyName = user.CompanyName,
                DisplayName = user.DisplayName
            };

            return result;
        }

        /// <summary>
        /// Unlike users, a group's Name comes from the record's Name property.
        /// </summary>
        private static DirectoryGroup ToDirectoryGroup(ApplicationUser group)
        {
            var result = new DirectoryGroup
            {
                Source = "scim",
                Identifier = group.Id.ToString(),
                Name = group.Name,
                DisplayName = group.DisplayName
            };

            return result;
        }

        /// <summary>
        /// Parses every string as a Guid, and null input returns null. ToList forces parsing inside
        /// the try, so a malformed id surfaces here as ArgumentException. A null element makes
        /// Guid.Parse throw ArgumentNullException, which this catch does not convert.
        /// </summary>
        public static IList<Guid> ToGuids(IEnumerable<string> guids)
        {
            try
            {
                return guids?.Select(x => Guid.Parse(x)).ToList();
            }
            catch (FormatException)
            {
                throw new ArgumentException("All Ids should be Guids", nameof(guids));
            }
        }
    }
}
