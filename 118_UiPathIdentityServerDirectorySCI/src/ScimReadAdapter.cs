/*
 * Exposes a SCIM service as a read-only directory adapter. Configuration JSON is parsed and
 * checked into ScimClientSettings, and InitializeAsync keeps those settings and hands them to the
 * shared SCIM client before lookups. The resolve, bulk resolve, search and membership calls each
 * ask that client for SCIM resources. They turn the results into directory entities through
 * ToDirectoryEntity or ToDirectoryEntityInfo, using the adapter id and the stored attribute
 * mapper. Validation parses without storing anything, and the explicit interface members at the
 * end forward the token-less contract to the cancellable methods.
 */
using Microsoft.SystemForCrossDomainIdentityManagement;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Common.Extensions;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Configuration.Abstractions;
using System;

namespace UiPath.IdentityServer.Directory.SCIM.Read;

public class ScimReadAdapter : IDirectoryAdapterConfiguration, IDirectoryAdapter
{
    /// <summary>
    /// Identifier reported by GetAdapterInfo and passed to every entity conversion in this class.
    /// </summary>
    internal const string AdapterId = "scim.read";
    /// <summary>
    /// Keys of the settings form described by GetConfiguration. AuthenticationType and ScimEndpoint
    /// are mandatory there, while Username and Secret are optional because which of them is needed
    /// depends on the authentication type checked in ParseConfiguration.
    /// </summary>
    internal const string UsernameKey = "Username";
    internal const string SecretKey = "Secret";
    internal const string ScimEndpointKey = "ScimEndpoint";
    internal const string AuthenticationTypeKey = "AuthenticationType";

    private readonly IUiPathLogger<IDirectoryAdapterConfiguration> _logger;
    /// <summary>
    /// Being internal and not readonly, the client built by the constructor can be replaced by code
    /// in the same assembly after construction.
    /// </summary>
    internal IScimClient _scimClient;
    /// <summary>
    /// Null until InitializeAsync succeeds. Every conversion reads the mapper through ?., so calls
    /// made before initialization convert with a null mapper.
    /// </summary>
    private ScimClientSettings _settings;

    public ScimReadAdapter(IUiPathLogger<IDirectoryAdapterConfiguration> logger, System.Net.Http.IHttpClientFactory httpClientFactory)
    {
        _logger = logger;
        // One client per adapter, built on the named HttpClient "ScimClient" from the factory;
        // InitializeAsync later passes it the parsed settings.
        _scimClient = new ScimClient(logger, httpClientFactory.CreateClient("ScimClient"));
    }

    public DirectoryAdapterInfo GetAdapterInfo()
        => new()
        {
            Identifier = AdapterId
        };

    /// <summary>
    /// Describes the four settings the host should collect; Secret uses the Secret value type and
    /// the rest are plain strings.
    /// </summary>
    public IEnumerable<ConfigurationEntry> GetConfiguration() =>
    [
            new ConfigurationValue(ConfigurationValueType.String) { 
              Key = AuthenticationTypeKey, 
              DisplayName = Resources.AuthenticationTypeLabel, 
              IsMandatory = true 
            },
            new ConfigurationValue(ConfigurationValueType.String) { 
              Key = UsernameKey, 
              DisplayName = Resources.UsernameLabel, 
              IsMandatory = false 
            },
            new ConfigurationValue(ConfigurationValueType.Secret) { 
              Key = SecretKey, 
              DisplayName = Resources.SecretLabel, 
              IsMandatory = false 
            },
            new ConfigurationValue(ConfigurationValueType.String) { 
              Key = ScimEndpointKey, 
              DisplayName = Resources.ScimUrlLabel, 
              IsMandatory = true 
            }
    ];
    public Task InitializeAsync(string configuration, CancellationToken token = default)
    {
        // Parsing throws before anything is assigned, so an invalid configuration leaves the
        // previous settings and client untouched.
        _settings = ParseConfiguration(configuration);
        _scimClient.Initialize(_settings);
        return Task.CompletedTask;
    }

    public Task ValidateConfigurationAsync(string configuration, CancellationToken token = default)
    {
        // The result is discarded: only the exceptions thrown by ParseConfiguration signal an
        // invalid configuration.
        ParseConfiguration(configuration);
        return Task.CompletedTask;
    }

    public async Task<IEnumerable<string>> GetGroupIdsMembershipAsync(string userId, string[] groupIds, CancellationToken cancellationToken = default)
    {
        // Returns the Identifier of each group that the full membership lookup yields, with the
        // same groupIds filtering.
        var groupMemberships = await GetGroupMembershipAsync(userId, groupIds, cancellationToken);
        return groupMemberships.Select(x => x.Identifier);
    }

    public async Task<IEnumerable<DirectoryGroup>> GetGroupMembershipAsync(string userId, string[] groupIds, CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Reading all groups for user {userId} and groups {groupIds}", userId.AsNotPii(), string.Join(",", (groupIds ?? [])).AsNotPii());
        // The first call returns the user's group references. A null or empty answer ends the
        // lookup with an empty result and no second request.
        var groupNames = await _scimClient.ReadUserMembershipAsync(userId, cancellationToken).ConfigureAwait(false);
        if (groupNames == null || !groupNames.Any())
        {
            return Enumerable.Empty<DirectoryGroup>();
        }

        // The second call fetches all referenced groups in one bulk request; entries whose Value
        // is null are skipped below.
        var groups = await _scimClient.BulkReadGroupsByIdAsync(groupNames, cancellationToken).ConfigureAwait(false);

        // A non-empty groupIds keeps only groups whose extension Name matches one of the ids
        // ignoring case, so ["admins"] keeps a group named "Admins". A null or empty groupIds
        // returns every group read. OfType drops any conversion that is not a DirectoryGroup.
        if (groupIds is not null && groupIds.Length != 0)
        {
            return groups.Where(x => x.Value is not null).Where(x => groupIds.Contains(x.Value.ExtensionAttributes.Name, StringComparer.OrdinalIgnoreCase)).Select(x => x.Value.ToDirectoryEntity(AdapterId, _settings?.AttributeMapper)).OfType<DirectoryGroup>();
        }
        return groups.Where(x => x.Value is not null).Select(x => x.Value.ToDirectoryEntity(AdapterId, _settings?.AttributeMapper)).OfType<DirectoryGroup>();

    }

    public async Task<DirectoryEntity> ResolveAsync(string entityId, DirectoryEntityType entityType, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrWhiteSpace(entityId))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidParameters);
        }

        // Only User and Group are supported; any other type throws ArgumentException rather than a
        // DirectoryAdapterException.
        Resource entity = entityType switch
        {
            DirectoryEntityType.User => await _scimClient.ReadUserByIdAsync(entityId, cancellationToken).ConfigureAwait(false),
            DirectoryEntityType.Group => await _scimClient.ReadGroupByIdAsync(entityId, cancellationToken).ConfigureAwait(false),
            _ => throw new ArgumentException($"Entity type {entityType} not supported.", nameof(entityType)),
        };

        // A null read means the id was not found and is reported as UnknownEntity.
        if (entity == null)
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.UnknownEntity);
        }

        return entity.ToDirectoryEntity(AdapterId, _settings?.AttributeMapper);
    }

    public async Task<DirectoryEntity> ResolveByNameAsync(string entityName, DirectoryEntityType entityType, CancellationToken cancellationToken = default)
    {
        // Blank names give InvalidFormat, whereas ResolveAsync uses InvalidParameters for blank
        // ids.
        if (string.IsNullOrWhiteSpace(entityName))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidFormat);
        }

        IEnumerable<Resource> entity;
        switch (entityType)
        {
            case DirectoryEntityType.User:
                // Users have no separate name lookup: the name is passed to ResolveAsync as a user
                // id, so that method's errors and result apply.
                return await ResolveAsync(entityName, entityType, cancellationToken).ConfigureAwait(false);
            case DirectoryEntityType.Group:
                entity = await _scimClient.ReadGroupsByNameAsync(entityName, cancellationToken).ConfigureAwait(false);
                break;
            default:
                throw new ArgumentException($"Entity type {entityType} not supported.", nameof(entityType));
        };

        // No matching group yields UnknownEntity carrying the requested name.
        if (entity == null || !entity.Any())
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.UnknownEntity, entityName);
        }

        try
        {
            // SingleOrDefault throws InvalidOperationException when the name matches more than one
            // group, such as two groups returned for "Sales". That exception is rethrown as a
            // duplicate-name error with the original kept as the inner exception.
            return entity.SingleOrDefault()?.ToDirectoryEntity(AdapterId, _settings?.AttributeMapper);
        }
        catch (InvalidOperationException ex)
        {
            throw new DirectoryAdapterException(entityType == DirectoryEntityType.User ? DirectoryAdapterErrorCode.DuplicateUsername : DirectoryAdapterErrorCode.DuplicateGroupName, ex);
        }
    }

    public async Task<IDictionary<string, DirectoryEntity>> BulkResolveAsync(IEnumerable<string> entityIdentifiers, IEnumerable<DirectoryEntityType> entityTypes, CancellationToken cancellationToken = default)
    {
        // The whole request is rejected with InvalidParameters when the list is null or empty, or
        // when it contains any null or empty identifier.
        if (entityIdentifiers == null || !entityIdentifiers.Any() || entityIdentifiers.Any(string.IsNullOrEmpty))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidParameters);
        }

        _logger.LogDebug("Resolving directory entities with identifiers {entityIdentifiers}", string.Join(",", entityIdentifiers).AsPii());

        // Identifiers that differ only in case collapse to the first spelling, so ["Ann","ANN"]
        // produces a single "Ann" key. The results dictionary itself uses the default
        // case-sensitive comparer.
        var uniqueIdentifiers = entityIdentifiers.Distinct(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, DirectoryEntity> results = [];
        // Only users are read; entityTypes plays no part, and every identifier is looked up as a
        // user id.
        var users = await _scimClient.BulkReadUsersByIdAsync(uniqueIdentifiers, cancellationToken).ConfigureAwait(false);
        foreach (var entityIdentifier in uniqueIdentifiers)
        {
            // Every unique identifier gets a key: one the client did not return maps to null
            // instead of being omitted, and a returned null entry also stays null.
            if (users.TryGetValue(entityIdentifier, out var entity))
            {
                results.Add(entityIdentifier, entity?.ToDirectoryEntity(AdapterId, _settings?.AttributeMapper));
            }
            else
            {
                results.Add(entityIdentifier, null);

            }
        }
        return results;

    }

    public async Task<IDictionary<string, DirectoryEntity>> BulkResolveByNameAsync(IEnumerable<string> entityIdentifiers, DirectoryEntityType entityType, CancellationToken cancellationToken = default)
    {
        // Same input rule as BulkResolveAsync, but reported as InvalidFormat.
        if (entityIdentifiers == null || !entityIdentifiers.Any() || entityIdentifiers.Any(string.IsNullOrEmpty))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidFormat);
        }

        _logger.LogDebug("Resolving directory entities of type {entityType} and names {entityIdentifiers}", entityType.AsNotPii(), string.Join(",", entityIdentifiers).AsPii());

        var uniqueIdentifiers = entityIdentifiers.Distinct(StringComparer.OrdinalIgnoreCase);

        switch (entityType)
        {
            case DirectoryEntityType.User:
                // User names are resolved as user ids through BulkResolveAsync, which repeats
                // validation and deduplication on the original list.
                return await BulkResolveAsync(entityIdentifiers, [entityType], cancellationToken);
            case DirectoryEntityType.Group:
                Dictionary<string, DirectoryEntity> results = [];
                // Groups are fetched by name in one request, and the result map is filled as in
                // BulkResolveAsync: one key per unique name, with null when a name is absent.
                var groups = await _scimClient.BulkReadGroupsByNameAsync(uniqueIdentifiers, cancellationToken).ConfigureAwait(false);
                foreach (var entityIdentifier in uniqueIdentifiers)
                {
                    if (groups.TryGetValue(entityIdentifier, out var entity))
                    {
                        results.Add(entityIdentifier, entity?.ToDirectoryEntity(AdapterId, _settings?.AttributeMapper));
                    }
                    else
                    {
                        results.Add(entityIdentifier, null);

                    }
                }
                return results;
            default:
                throw new ArgumentException($"Entity type {entityType} not supported.", nameof(entityType));
        };
    }

    public async Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(string term, DirectorySourceFilter filter, int pageSize, CancellationToken cancellationToken = default)
    {
        // Groups fill the page first and users only take the room left. With pageSize 10 and 4
        // groups found, users are asked for 6; if groups already fill 10, no user request is made.
        List<DirectoryEntityInfo> results = [];

        // The filter is tested flag by flag, so one call can search both groups and users.
        if (filter.HasFlag(DirectorySourceFilter.Group))
        {
            var groups = await _scimClient.ReadGroupsWithFilterAsync(term, pageSize, cancellationToken).ConfigureAwait(false);
            var directoryGroups = groups.Select(g => g.ToDirectoryEntityInfo(AdapterId, _settings?.AttributeMapper));
            results.AddRange(directoryGroups);
        }

        if (filter.HasFlag(DirectorySourceFilter.User) && results.Count < pageSize)
        {
            var users = await _scimClient.ReadUsersWithFilterAsync(term, pageSize - results.Count, cancellationToken).ConfigureAwait(false);
            var directoryUsers = users.Select(u => u.ToDirectoryEntityInfo(AdapterId, _settings?.AttributeMapper));
            results.AddRange(directoryUsers);
        }
        return results;
    }

    public void UpdateEntityFromClaims(DirectoryEntity entity, IEnumerable<DirectoryClaim> claims)
    {
    }

    public Task<IEnumerable<(System.Guid Source, string Name)>> GetGroupsFromClaimsAsync(IEnumerable<DirectoryClaim> claims)
    {
        return Task.FromResult<IEnumerable<(System.Guid Source, string Name)>>(null);
    }

    /// <summary>
    /// No scopes are exposed; callers get an empty sequence, not null.
    /// </summary>
    public Task<IEnumerable<DirectoryScope>> GetScopesAsync(CancellationToken token = default)
        => Task.FromResult(Enumerable.Empty<DirectoryScope>());


    public Task<DirectoryTenant> GetTenantAsync(CancellationToken token = default)
    {
        throw new System.NotSupportedException("Tenants not supported by SCIM Read adapter.");
    }


    // This version's adapter contract (no cancellation tokens, an entity type for searches, a
    // validation result) goes through the members above.
    async Task<bool> IDirectoryAdapterConfiguration.ValidateConfigurationAsync(string adapterConfiguration)
    {
        // Returns true whenever parsing succeeds. An invalid configuration surfaces as the
        // exception thrown by ParseConfiguration, never as false.
        await ValidateConfigurationAsync(adapterConfiguration);
        return true;
    }

    Task IDirectoryAdapterConfiguration.InitializeAsync(string adapterConfiguration) => InitializeAsync(adapterConfiguration);

    /// <summary>
    /// The optional entity type is turned into a source filter by ToSourceFilter before the shared
    /// search runs.
    /// </summary>
    Task<IEnumerable<DirectoryEntityInfo>> IDirectoryAdapter.SearchAsync(string term, DirectoryEntityType? type, int pageSize)
        => SearchAsync(term, type.ToSourceFilter(), pageSize);

    Task<DirectoryEntity> IDirectoryAdapter.ResolveAsync(string entityId, DirectoryEntityType type) => ResolveAsync(entityId, type);

    Task<DirectoryEntity> IDirectoryAdapter.ResolveByNameAsync(string entityName, DirectoryEntityType type) => ResolveByNameAsync(entityName, type);

    Task<IEnumerable<string>> IDirectoryAdapter.GetGroupIdsMembershipAsync(string userId, string[] groupIds) => GetGroupIdsMembershipAsync(userId, groupIds);

    Task<IEnumerable<DirectoryGroup>> IDirectoryAdapter.GetGroupMembershipAsync(string userId, string[] groupIds) => GetGroupMembershipAsync(userId, groupIds);

    private ScimClientSettings ParseConfiguration(string configuration)
    {
        if (string.IsNullOrWhiteSpace(configuration))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidConfiguration, new System.ArgumentException(nameof(configuration)));
        }

        try
        {
            // A JSON literal null deserializes to null and is treated the same as blank input.
            var config = JsonConvert.DeserializeObject<ScimClientSettings>(configuration)
                         ?? throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidConfiguration, new System.ArgumentException(nameof(configuration)));

            if (config.ScimEndpoint.IsMissing())
            {
                _logger.LogError("Invalid configuration: Missing SCIM endpoint Url");
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.MissingScimEndpoint);
            }

            // The endpoint must parse as an absolute URI and pass IsHttp; a relative path such as
            // "/scim" already fails TryCreate with UriKind.Absolute.
            if (!System.Uri.TryCreate(config.ScimEndpoint, System.UriKind.Absolute, out var uri) || !uri.IsHttp())
            {
                _logger.LogError("Invalid configuration: Invalid Url for SCIM endpoint {url}", config.ScimEndpoint.AsNotPii());
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidScimEndpoint, config.ScimEndpoint);
            }

            // Basic needs both Username and Secret, and Bearer needs only Secret as the token. Any
            // other authentication type passes with no credential check.
            switch (config.AuthenticationType)
            {
                case ScimAuthenticationType.Basic:
                    if (config.Username.IsMissing() || config.Secret.IsMissing())
                    {
                        _logger.LogError("Invalid configuration for basic authentication: Missing Username or password.");
                        throw new DirectoryAdapterException(DirectoryAdapterErrorCode.MissingScimAuthSettings);
                    }
                    break;
                case ScimAuthenticationType.Bearer:
                    if (config.Secret.IsMissing())
                    {
                        _logger.LogError("Invalid configuration for bearer token authentication: Missing token.");
                        throw new DirectoryAdapterException(DirectoryAdapterErrorCode.MissingScimAuthSettings);
                    }
                    break;
            }

            return config;
        }
        catch (System.Exception ex) when (ex is JsonException || ex is KeyNotFoundException)
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidConfiguration, ex);
        }
    }
}
