/*
 * Adapts an Active Directory/LDAP directory to the identity server's directory adapter contracts.
 * It parses a JSON configuration, checks that a domain controller can be reached, and then answers
 * resolve, search and group-membership queries. ParseConfiguration builds an LdapConfig and also
 * sets this instance's discovery flags, which TestDefaultDomainAsync and the shared connection
 * cache later read, so parsing has to come first. Each query builds an LDAP filter with
 * LdapFilterBuilder, picks a domain, and gives both to a new driver that works over one
 * process-wide connection cache. _targetDomain is shared state: it is set from configuration at
 * initialization, replaced by any search term that names a domain, and used as the fallback domain
 * by searches and bulk name resolution.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Distributed;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Resources.Server;
using UiPath.Platform.Configuration.Abstractions;
using UiPath.Platform.Logging.Abstractions;
using JsonException = System.Text.Json.JsonException;

namespace UiPath.IdentityServer.Directory.LdapAD;

/// <summary>
/// Implements both the configuration contract and the query contract; the explicit interface
/// members near the end forward to the public methods with default tokens.
/// </summary>
public class LdapADAdapter : IDirectoryAdapterConfiguration, IDirectoryAdapter
{
    /// <summary>
    /// JSON property names read by ParseConfiguration and GetTargetDomainName; a constant's name
    /// need not match its key, e.g. SslEnabled holds "Ldaps".
    /// </summary>
    private const string DomainKey = "Domain";
    private const string UsernameKey = "Username";
    private const string PasswordKey = "Password";
    private const string SslEnabled = "Ldaps";
    private const string UseKerberosAuth = "UseKerberosAuth";
    private const string TargetDomain = "TargetDomain";
    private const string EnableDCDiscovery = "EnableDCDiscovery";
    private const string MaxConnectPerDomain = "MaxConnectPerDomain";
    private const string DiscoveryRequiredKey = "DiscoveryRequired";

    /// <summary>
    /// LDAP result code compared against LdapException.ErrorCode in TestDefaultDomainAsync, so that
    /// a bad bind stops testing at once instead of trying the next controller.
    /// </summary>
    private const int InvalidCredentials = 49;

    /// <summary>
    /// One connection cache for the whole process, created on first use; every adapter built
    /// through the public constructor shares it, so connection configs loaded by one instance are
    /// seen by the others.
    /// </summary>
    private static readonly Lazy<LdapConnectionCache> LdapConnectionCacheLazy =
        new(() => new LdapConnectionCache());

    private readonly IUiPathLogger<LdapADAdapter> _logger;
    /// <summary>
    /// Fallback domain for searches and bulk name resolution; InitializeAsync sets it and
    /// SearchAsync may overwrite it.
    /// </summary>
    internal string _targetDomain;
    /// <summary>
    /// Set by ParseConfiguration and passed to LoadConnectionConfigsAsync; nothing in this class
    /// sets it back to false.
    /// </summary>
    private bool _discoveryRequired;
    private readonly ILdapConnectionCache _ldapConnectionCache;
    private LdapConfig _ldapConfig;
    /// <summary>
    /// Stays true when the configuration omits EnableDCDiscovery; it decides whether
    /// TestDefaultDomainAsync asks the DC locator for URLs or builds the config from the domain
    /// name alone.
    /// </summary>
    private bool _enableDCDiscovery = true;

    private const int SearchInputMinimumLength = 1;
    /// <summary>
    /// Any of these characters makes ValidateSearchInput reject a term, e.g. "smi*th" or "a(b)";
    /// several of them, such as '*', '(' and ')', are special in LDAP filter syntax.
    /// </summary>
    private static readonly ISet<char> IllegalSearchCharacters = new HashSet<char>
    {
        '\\', '/', '|', '=', '*', '<', '>', '(', ')', '+', ';', ':', '[', ']', '"'
    };


    /// <summary>
    /// Calls Initalize on the shared static cache with this instance's logger and distributed cache
    /// each time an adapter is built.
    /// </summary>
    public LdapADAdapter(IUiPathLogger<LdapADAdapter> logger, IDistributedCache _distributeCache)
    {
        _ldapConnectionCache = GetLdapConnectionCacheInstance(logger, _distributeCache);
        _logger = logger;
    }

    /// <summary>
    /// Uses the given cache instead of the shared one, so code in the same assembly can supply its
    /// own.
    /// </summary>
    internal LdapADAdapter(LdapConnectionCache ldapConnectionCache, IUiPathLogger<LdapADAdapter> logger)
    {
        _ldapConnectionCache = ldapConnectionCache;
        _logger = logger;
    }

    private static LdapConnectionCache GetLdapConnectionCacheInstance(IUiPathLogger<LdapADAdapter> logger,
        IDistributedCache distributedCache)
    {
        var instance = LdapConnectionCacheLazy.Value;
        instance.Initalize(logger, distributedCache);
        return instance;
    }

    public DirectoryAdapterInfo GetAdapterInfo()
    {
        return new DirectoryAdapterInfo
        {
            Identifier = "ldapad"
        };
    }

    /// <summary>
    /// None of the three settings is mandatory: with Kerberos auth, ParseConfiguration takes the
    /// domain from the machine or the environment and never reads the username or password.
    /// </summary>
    public IEnumerable<ConfigurationEntry> GetConfiguration()
    {
        return new List<ConfigurationEntry>
        {
            new ConfigurationValue(ConfigurationValueType.String)
            {
                Key = DomainKey,
                DisplayName = Resources.Domain,
                IsMandatory = false
            },
            new ConfigurationValue(ConfigurationValueType.String)
            {
                Key = UsernameKey,
                DisplayName = Resources.Username,
                IsMandatory = false
            },
            new ConfigurationValue(ConfigurationValueType.Secret)
            {
                Key = PasswordKey,
                DisplayName = Resources.Password,
                IsMandatory = false
            }
        };
    }

    /// <summary>
    /// Claims are not used here; the task completes with a null sequence, not an empty one, so
    /// callers must check for null.
    /// </summary>
    public Task<IEnumerable<(Guid, string)>> GetGroupsFromClaimsAsync(IEnumerable<DirectoryClaim> claims)
    {
        return Task.FromResult((IEnumerable<(Guid, string)>)null);
    }

    /// <summary>
    /// Overridable factories: a subclass can replace the client, the driver, the DC locator and the
    /// platform check.
    /// </summary>
    internal virtual ILdapClient CreateLdapClient(LdapConfig ldapConfig, LdapDomainConfig connectConfig, string url,
        IUiPathLogger logger)
    {
        return new MsLdapClient(ldapConfig, connectConfig, url, logger);
    }

    internal virtual ILdapDriver CreateLdapDriver(LdapConfig ldapConfig, ILdapConnectionCache ldapConnectionCache,
        IUiPathLogger logger)
    {
        return new MsLdapDriver(ldapConfig, ldapConnectionCache, logger);
    }

    /// <summary>
    /// A parse failure surfaces as an ArgumentException carrying Resource.InvalidADConfig and
    /// wrapping the original; connection failures come as ArgumentException from
    /// TestDefaultDomainAsync. Parsing also updates this instance's discovery flags.
    /// </summary>
    public Task ValidateConfigurationAsync(string configuration, CancellationToken token = default)
    {
        LdapConfig ldapConfig;
        try
        {
            ldapConfig = ParseConfiguration(configuration);
        }
        catch (DirectoryAdapterException e)
        {
            throw new ArgumentException(Resource.InvalidADConfig, e);
        }

        return TestDefaultDomainAsync(ldapConfig, token);
    }

    internal virtual LdapDcLocator GetDcLocator(LdapConfig ldapConfig)
    {
        return new LdapDcLocator(ldapConfig, _logger);
    }

    /// <summary>
    /// Tries each controller URL of the default domain in order and returns on the first successful
    /// InitConnectionAsync. Example: with URLs A, B and C, where A fails with some other LDAP error
    /// and B connects, C is never tried. If every URL fails, or discovery finds none,
    /// DomainUnreachable is thrown.
    /// </summary>
    private async Task TestDefaultDomainAsync(LdapConfig ldapConfig, CancellationToken token = default)
    {
        LdapDomainConfig ldapTestDomainConfig;
        if (_enableDCDiscovery)
        {
            var urls = await GetDcLocator(ldapConfig).GetDomainControllerUrlsAsync();
            // Null and an empty list are treated alike: discovery must yield at least one URL.
            if (urls == null || urls.Count == 0)
            {
                _logger.LogError("Failed to get Ldap connection configurations through DC discovery");
                throw new ArgumentException(Resource.DomainUnreachable);
            }

            ldapTestDomainConfig = new LdapDomainConfig
            {
                DomainName = ldapConfig.DefaultDomainName,
                LdapUrls = urls
            };
        }
        else
        {
            // Without discovery, the config is built from the default domain name alone, passed as
            // both arguments.
            ldapTestDomainConfig = new LdapDomainConfig(ldapConfig.DefaultDomainName, ldapConfig.DefaultDomainName);
        }

        // LdapUrls holds groups of URLs; flattening keeps the group order, so earlier groups are
        // tried first.
        var urlList = ldapTestDomainConfig.LdapUrls.SelectMany(x => x).ToList();

        _logger.LogInformation("Test configuration with kerberos:{UseKerberosAuth} and {urls}",
            ldapConfig.UseKerberosAuth.AsNotPii(), string.Join(',', urlList).AsNotPii());

        foreach (var url in urlList)
        {
            try
            {
                _logger.LogInformation("Test dc connection to {url}", url.AsNotPii());
                // The client is disposed at the end of each iteration, whether it connected or
                // threw.
                using var client = CreateLdapClient(ldapConfig, ldapTestDomainConfig, url, _logger);
                await client.InitConnectionAsync();
            }
            catch (LdapException ex) when (ex.ErrorCode == InvalidCredentials)
            {
                _logger.LogError("Ldap connection failed due to invalid credentials: {message}", ex.Message.AsNotPii());
                throw new ArgumentException(Resource.InvalidCredentials);
            }
            catch (LdapException ex)
            {
                _logger.LogError("Ldap connection failed due to error {errorCode} message {message}",
                    ex.ErrorCode.AsNotPii(), ex.Message.AsNotPii());
                continue;
            }

            _logger.LogInformation("Test success with dc {url}", url.AsNotPii());
            return;
        }

        _logger.LogWarning("Tried all DCs in default domain, could not connect to any");
        throw new ArgumentException(Resource.DomainUnreachable);
    }

    /// <summary>
    /// Order matters: parsing sets _ldapConfig and the discovery flags that the cache load
    /// receives, and the target domain is resolved last because its netbios name is converted
    /// through the loaded cache. A parse failure throws before the cache is touched.
    /// </summary>
    public virtual async Task InitializeAsync(string configuration, CancellationToken token = default)
    {
        _ldapConfig = ParseConfiguration(configuration);

        await _ldapConnectionCache.LoadConnectionConfigsAsync(configuration, _ldapConfig, _enableDCDiscovery,
            _discoveryRequired, token);
        _targetDomain = GetTargetDomainName(configuration);
    }

    /// <summary>
    /// Returns the subset of groupIds the user belongs to. The user is resolved first to get a
    /// distinguished name, and the member-group search runs in the domain parsed from userId. Each
    /// requested id is then matched, by the second part of its parsed tuple, against the returned
    /// ids, so the output keeps the input order and any duplicates.
    /// </summary>
    public async Task<IEnumerable<string>> GetGroupIdsMembershipAsync(string userId, string[] groupIds,
        CancellationToken cancellationToken = default)
    {
        _logger.LogDebug("Reading all group IDs for user {userId}", userId.AsNotPii());
        // Null or empty input returns at once, without contacting the directory.
        if (groupIds == null || groupIds.Length == 0)
        {
            return Array.Empty<string>();
        }

        var user = await ResolveAsync(userId, DirectoryEntityType.User, cancellationToken);
        if (user == null || string.IsNullOrEmpty(user.DistinguishedName))
        {
            // A user that cannot be found, or that has no distinguished name, fails here, before
            // any group search.
            throw new ArgumentException("User " + userId + " does not exist");
        }

        var (domain, _, _) = LdapUtils.GetDomainSidSamAccount(userId);

        var allGroupIds = await CreateLdapDriver(_ldapConfig, _ldapConnectionCache, _logger)
            .RetryAsync(domain, client => client.SearchMemberGroupIdsAsync(user.DistinguishedName));

        // A hash set makes each membership check a lookup instead of a scan of all groups.
        var hashgroupIds = allGroupIds.ToHashSet();

        return groupIds.Where(x => hashgroupIds.Contains(LdapUtils.GetDomainSidSamAccount(x).Item2));
    }

    public Task<IEnumerable<DirectoryGroup>> GetGroupMembershipAsync(string userId, string[] groupIds,
        CancellationToken cancellationToken = default)
    {
        // backend no longer uses this method hence it has been left unimplemented.
        throw new NotSupportedException();
    }

    public async Task<DirectoryEntity> ResolveAsync(string entityId, DirectoryEntityType entityType,
        CancellationToken cancellationToken = default)
    {
        // Only users and groups can be resolved; any other type fails before the id is parsed.
        if (entityType != DirectoryEntityType.User && entityType != DirectoryEntityType.Group)
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ResolveEntityTypeNotSupported);
        }

        var (targetDomain, entityName, _) = LdapUtils.GetDomainSidSamAccount(entityId);

        // A missing name or domain fails with the not-found code for the requested type, without a
        // directory query.
        if (string.IsNullOrEmpty(entityName) ||
            string.IsNullOrEmpty(targetDomain))
        {
            _logger.LogError("{entityId} for ResolveAsync is null or empty or does not contains name@domain info.",
                entityId.AsPii());
            if (entityType == DirectoryEntityType.User)
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ResolveUserEntityNotFound);
            else
                throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ResolveGroupEntityNotFound);
        }

        var filter = LdapFilterBuilder.BuildResolveByEntityIdFilter(entityName, entityType);


        // A new driver is created for each call, but it works over the shared connection cache and
        // retries the lookup in targetDomain.
        return await CreateLdapDriver(_ldapConfig, _ldapConnectionCache, _logger).GetEntityWithRetryAsync(targetDomain, filter,
            entityType, cancellationToken);
    }

    public async Task<DirectoryEntity> ResolveByNameAsync(string entityName, DirectoryEntityType entityType,
        CancellationToken cancellationToken = default)
    {
        if (entityType != DirectoryEntityType.User && entityType != DirectoryEntityType.Group)
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ResolveEntityTypeNotSupported);
        }

        // Unlike ResolveAsync, the second tuple element here feeds the by-name filter, and a
        // missing part fails with ResolveByNameNotPlatformFriendlyName for both entity types.
        var (domain, sid, _) = LdapUtils.GetDomainSidSamAccount(entityName);

        if (string.IsNullOrEmpty(sid) ||
            string.IsNullOrEmpty(domain))
        {
            _logger.LogError(
                "ResolveByNameAsync {entityName} is null or empty or does not contains name@domain info.",
                entityName.AsPii());
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ResolveByNameNotPlatformFriendlyName);
        }

        var filter = LdapFilterBuilder.BuildResolveByEntityNameFilter(sid, entityType);

        return await CreateLdapDriver(_ldapConfig, _ldapConnectionCache, _logger).GetEntityWithRetryAsync(domain, filter,
            entityType, cancellationToken);
    }

    /// <summary>
    /// A domain given in the term wins; otherwise the stored target domain is used, and if that is
    /// empty too, the default domain, which is then stored as well. The rest of the term must be
    /// non-empty and free of IllegalSearchCharacters.
    /// </summary>
    public async Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(string term, DirectorySourceFilter filter,
        int pageSize, CancellationToken cancellationToken = default)
    {
        if (string.IsNullOrEmpty(term))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.SearchTermNull);
        }

        var (targetDomain, cleanTerm) = LdapUtils.GetDomainSidSamAccountBackSlash(term);
        if (!string.IsNullOrEmpty(targetDomain))
        {
            // This write lasts beyond the call: later searches and BulkResolveByNameAsync calls
            // without a domain go to this domain.
            _targetDomain = targetDomain;
        }

        if (string.IsNullOrEmpty(_targetDomain))
        {
            _logger.LogDebug("Target domain is empty, fallback to default domain {defaultDomainName}", _ldapConfig.DefaultDomainName.AsNotPii());
            _targetDomain = _ldapConfig.DefaultDomainName;
        }


        // Only the term left after the domain is split off is checked, and this check runs after
        // _targetDomain has already been updated.
        ValidateSearchInput(cleanTerm);

        var ldapFilter = LdapFilterBuilder.BuildSearchFilter(cleanTerm, filter);

        // An empty filter means there is nothing to search for, so an empty result is returned
        // without a directory call.
        if (string.IsNullOrEmpty(ldapFilter))
        {
            return Enumerable.Empty<DirectoryEntityInfo>();
        }

        return await CreateLdapDriver(_ldapConfig, _ldapConnectionCache, _logger).GetEntitiesWithRetryAsync(_targetDomain, 
            ldapFilter, pageSize, cancellationToken);
    }

    public Task<IDictionary<string, DirectoryEntity>> BulkResolveAsync(IEnumerable<string> entityIdentifiers,
        IEnumerable<DirectoryEntityType> entityTypes, CancellationToken cancellationToken = default)
    {
        // backend no longer uses this method hence it has been left unimplemented.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Groups the identifiers by domain and queries each domain in parallel, merging all results
    /// into one dictionary. A failure in one domain is logged and leaves out only that domain's
    /// entries; the call itself still succeeds.
    /// </summary>
    public async Task<IDictionary<string, DirectoryEntity>> BulkResolveByNameAsync(
        IEnumerable<string> entityIdentifiers, DirectoryEntityType entityType,
        CancellationToken cancellationToken = default)
    {
        if ((entityType != DirectoryEntityType.User && entityType != DirectoryEntityType.Group))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.ResolveEntityTypeNotSupported);
        }

        // A single null or empty identifier rejects the whole batch before any query.
        if (entityIdentifiers == null || !entityIdentifiers.Any() || entityIdentifiers.Any(string.IsNullOrEmpty))
        {
            throw new ArgumentException("Invalid Entity Identifiers.", nameof(entityIdentifiers));
        }

        _logger.LogDebug(
            "Resolving directory entities of type {entityType} and names {entityIdentifiers}",
            entityType.AsNotPii(),
            string.Join(",", entityIdentifiers).AsPii());

        // URL-decoding happens before Distinct, so "a%20b" and "a b" count as one identifier; the
        // comparison is ordinal, so case variants stay separate.
        var samAccounts = entityIdentifiers
            .Select(x => WebUtility.UrlDecode(x))
            .Distinct(StringComparer.Ordinal)
            .Select(LdapUtils.GetDomainSidSamAccount);
        // domain -> <domain, sid, samAccount>
        var entries = new Dictionary<string, List<(string, string, string)>>();
        foreach (var accountInfo in samAccounts)
        {
            // Each identifier uses its own domain, else _targetDomain, else the default domain.
            // Example: with _targetDomain empty, two identifiers naming domain X and one naming
            // none give two buckets: X with two entries and the default domain with one.
            string domain = _ldapConfig.DefaultDomainName;
            if (!string.IsNullOrEmpty(accountInfo.Item1))
            {
                domain = accountInfo.Item1;
            }
            else if (!string.IsNullOrEmpty(_targetDomain))
            {
                domain = _targetDomain;
            }


            if (!entries.ContainsKey(domain))
            {
                entries.Add(domain, new List<(string, string, string)>());
            }

            entries[domain].Add(accountInfo);
        }

        var searchResult =
            new ConcurrentDictionary<string, DirectoryEntity>();
        await Task.WhenAll(entries.Select(async entry =>
        {
            try
            {
                // key is sid, value is samAccountName
                var sidMap = entry.Value.Where(x => !string.IsNullOrEmpty(x.Item2))
                    .ToDictionary(x => x.Item2 /*sid*/, x => x.Item3 /*samAccountName*/);

                var filter = LdapFilterBuilder.BuildBulkResolveByEntityNameFilter(sidMap.Keys, entityType);

                var entities = await CreateLdapDriver(_ldapConfig, _ldapConnectionCache, _logger).GetEntitiesMapWithRetryAsync(entry.Key, filter, entityType,
                    sidMap, cancellationToken);
                if (entities != null && entities.Any())
                {
                    // All parallel tasks write to one ConcurrentDictionary; when two domains
                    // return the same key, whichever task adds it first keeps it.
                    entities.ToList()
                        .ForEach(x => { searchResult.TryAdd(x.Key, x.Value); });
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Exception occurs while query domain:{domain}", entry.Key.AsNotPii());
            }
        }));

        return searchResult;
    }

    public Task<DirectoryTenant> GetTenantAsync(CancellationToken token = default)
    {
        // backend no longer uses this method hence it has been left unimplemented.
        throw new NotSupportedException();
    }

    /// <summary>
    /// Lists every domain the connection cache knows, named by its netbios name; the one whose full
    /// name equals the default domain, ignoring case, is marked as default. Select is lazy, so the
    /// domains and _ldapConfig are read when the caller enumerates, which needs InitializeAsync to
    /// have run.
    /// </summary>
    public Task<IEnumerable<DirectoryScope>> GetScopesAsync(CancellationToken token = default)
    {
        return Task.FromResult(_ldapConnectionCache
            .GetAllDomains()
            .Select(x => new DirectoryScope(x.NetbiosName)
            {
                IsDefault = string.Equals(x.Name, _ldapConfig.DefaultDomainName, StringComparison.OrdinalIgnoreCase)
            })
        );
    }

    public void UpdateEntityFromClaims(DirectoryEntity entity, IEnumerable<DirectoryClaim> claims)
    {
        // backend no longer uses this method hence it has been left unimplemented.
        throw new NotSupportedException();
    }

    // This version's adapter contract (no cancellation tokens, an entity type for searches, a
    // validation result) goes through the members above.
    async Task<bool> IDirectoryAdapterConfiguration.ValidateConfigurationAsync(string adapterConfiguration)
    {
        // Any validation failure propagates as an exception; true is returned only after a test
        // connection has succeeded.
        await ValidateConfigurationAsync(adapterConfiguration);
        return true;
    }

    Task IDirectoryAdapterConfiguration.InitializeAsync(string adapterConfiguration) => InitializeAsync(adapterConfiguration);

    Task<IEnumerable<DirectoryEntityInfo>> IDirectoryAdapter.SearchAsync(string term, DirectoryEntityType? type, int pageSize)
        => SearchAsync(term, type.ToSourceFilter(), pageSize);

    Task<DirectoryEntity> IDirectoryAdapter.ResolveAsync(string entityId, DirectoryEntityType type) => ResolveAsync(entityId, type);

    Task<DirectoryEntity> IDirectoryAdapter.ResolveByNameAsync(string entityName, DirectoryEntityType type) => ResolveByNameAsync(entityName, type);

    Task<IEnumerable<string>> IDirectoryAdapter.GetGroupIdsMembershipAsync(string userId, string[] groupIds) => GetGroupIdsMembershipAsync(userId, groupIds);

    Task<IEnumerable<DirectoryGroup>> IDirectoryAdapter.GetGroupMembershipAsync(string userId, string[] groupIds) => GetGroupMembershipAsync(userId, groupIds);

    internal virtual bool IsWinPlatform()
    {
        return RuntimeInformation.IsOSPlatform(OSPlatform.Windows);
    }

    /// <summary>
    /// Builds a new LdapConfig with SSL and Kerberos off unless the JSON says otherwise. With
    /// Kerberos off, Domain, Username and Password are required, and a missing one raises
    /// KeyNotFoundException. With Kerberos on, the domain comes from the machine's IP properties on
    /// Windows or from the ADDOMAIN variable elsewhere, and no credentials are read. JSON and
    /// missing-key errors become DirectoryAdapterException with AdapterConfigurationNull.
    /// </summary>
    private LdapConfig ParseConfiguration(string adapterConfiguration)
    {
        if (string.IsNullOrWhiteSpace(adapterConfiguration))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.AdapterConfigurationNull,
                new ArgumentException("Invalid ldap adapter configuration"));
        }

        LdapConfig ldapConfig;
        try
        {
            ldapConfig = new LdapConfig();
            var directoryConfiguration = System.Text.Json.JsonDocument.Parse(adapterConfiguration);
            ldapConfig.SslEnabled = false;
            ldapConfig.UseKerberosAuth = false;
            if (directoryConfiguration.RootElement.TryGetProperty(UseKerberosAuth,
                    out var useKerberosAuthElement))
                ldapConfig.UseKerberosAuth = useKerberosAuthElement.GetBoolean();

            // The key's presence alone turns on required discovery; its value is not read.
            if (directoryConfiguration.RootElement.TryGetProperty(DiscoveryRequiredKey, out var discoveryRequiredEle))
                _discoveryRequired = true;
            
            if (!ldapConfig.UseKerberosAuth)
            {
                ldapConfig.DefaultDomainName = directoryConfiguration.RootElement.GetProperty(DomainKey).ToString();
                ldapConfig.BindDn = directoryConfiguration.RootElement.GetProperty(UsernameKey).ToString();
                ldapConfig.BindCredentials = directoryConfiguration.RootElement.GetProperty(PasswordKey).ToString();
            }
            else
            {
                string adDomainName;
                if (IsWinPlatform())
                {
                    adDomainName = IPGlobalProperties.GetIPGlobalProperties().DomainName;
                }
                else
                {
                    adDomainName = EnvironmentVariableUtility.Current.GetEnvironmentVariable("ADDOMAIN");
                }

                // Kerberos needs a known domain; without one, parsing fails here instead of at
                // connection time.
                if (string.IsNullOrEmpty(adDomainName))
                {
                    _logger.LogError("Use kerberos auth={useKerberosAuth}, but ADDOMAIN is null",
                        ldapConfig.UseKerberosAuth.AsNotPii());
                    throw new DirectoryAdapterException(DirectoryAdapterErrorCode.InvalidAdDomainEnvVaraible);
                }

                ldapConfig.DefaultDomainName = adDomainName;
                _logger.LogInformation("Use kerberos auth={useKerberosAuth}, ADDOMAIN is set to {defaultDomainName}",
                    ldapConfig.UseKerberosAuth.AsNotPii(), ldapConfig.DefaultDomainName.AsNotPii());
            }
            
            // Both keys are optional: a missing Ldaps key leaves SSL off, and a missing
            // EnableDCDiscovery keeps the flag from any earlier parse on this instance, which
            // starts as true.
            if (directoryConfiguration.RootElement.TryGetProperty(SslEnabled, out var sslElement))
                ldapConfig.SslEnabled = sslElement.GetBoolean();

            if (directoryConfiguration.RootElement.TryGetProperty(EnableDCDiscovery, out var enableDCDiscoveryElement))
                _enableDCDiscovery = enableDCDiscoveryElement.GetBoolean();
        }
        catch (Exception ex) when (ex is JsonException or KeyNotFoundException)
        {
            _logger.LogError(ex, "Cannot parse {type} configuration.",
                "LdapADAdapter".AsNotPii());
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.AdapterConfigurationNull, ex);
        }

        return ldapConfig;
    }

    /// <summary>
    /// Reads TargetDomain as a netbios name and converts it through the connection cache. A missing
    /// key or unreadable JSON yields null, and a failed conversion is logged; neither one stops
    /// initialization.
    /// </summary>
    private string GetTargetDomainName(string configuration)
    {
        string targetDomain = null;
        try
        {
            var activeConnections = System.Text.Json.JsonDocument.Parse(configuration);
            var netbiosName = activeConnections.RootElement.GetProperty(TargetDomain).ToString();
            if (!_ldapConnectionCache.TryConvertNetbiosToDomain(netbiosName, out targetDomain))
            {
                _logger.LogError("Couldn't convert target {netbiosName} netbios domain from configuration",
                    netbiosName.AsNotPii());
            }
        }
        catch
        {
            _logger.LogDebug("Couldn't find target domain from configuration");
        }

        return targetDomain;
    }

    /// <summary>
    /// An empty term, or one holding any illegal character, is rejected with the SearchTermNull
    /// code, the same code SearchAsync uses for empty input.
    /// </summary>
    private static void ValidateSearchInput(string term)
    {
        if (string.IsNullOrEmpty(term) || term.Any(c => IllegalSearchCharacters.Contains(c)))
        {
            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.SearchTermNull);
        }
    }
}
