/*
 * Looks up Active Directory users and groups by SID or sAMAccountName, lists the domains reachable
 * from a domain (its forest, trusted domains and trusted forests), runs prefix searches built from
 * escaped LDAP filters, and finds the groups a user belongs to. Each lookup is a synchronous
 * directory call wrapped in a completed Task; most failures are logged and rethrown as
 * DirectoryAdapterException with an error code. The domain list and per-user group lists are
 * cached. On a cache hit the cached value is returned at once while a background task reloads it
 * from AD and overwrites the entry. Domain reloads share a static flag, so at most one runs at a
 * time across all instances in the process.
 */
using System.Collections.Immutable;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Security.Principal;
using System.Text;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;
using UiPath.IdentityServer.Directory.Interfaces;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Directory.Active;

public sealed class ActiveDirectoryClient : IActiveDirectoryClient
{
    // With this we provide a single background refresh of the AD domains; the other callers keep using
    // the cached entry while the refresh is in progress.
    // Note: all updates to the cache will overwrite the current entry.
    private static int DomainRefreshInProgress = 0;

    /// <summary>
    /// One fixed key holds the domain list, so it does not vary with the domainName or domainFilter
    /// passed to GetScopesAsync. Whatever list was stored last is served for every call until it
    /// expires or is overwritten.
    /// </summary>
    private const string DomainCacheKey = "ada:d";

    /// <summary>
    /// Prefix for per-user group cache keys. GetGroupsByUserPrincipal builds keys of the form
    /// "ada:ug:&lt;sid or sam&gt;@&lt;domain&gt;".
    /// </summary>
    private const string UserGroupsCacheKeyPrefix = "ada:ug";

    private readonly IUiPathLogger _logger;
    private readonly ActiveDirectoryAdapterSettings _directorySettings;
    private readonly IDirectoryCache<IEnumerable<DirectoryScope>> _domainCache;
    private readonly IDirectoryCache<IEnumerable<DirectoryGroup>> _userGroupsCache;

    public ActiveDirectoryClient(
        IUiPathLogger logger,
        ActiveDirectoryAdapterSettings adapterSettings,
        IDirectoryCache<IEnumerable<DirectoryScope>> domainCache,
        IDirectoryCache<IEnumerable<DirectoryGroup>> userGroupsCache)
    {
        _logger = logger;
        _directorySettings = adapterSettings;
        _domainCache = domainCache;
        _userGroupsCache = userGroupsCache;
    }

    /// <summary>
    /// Returns null when the group exists but IsAllowed rejects it. Any failure is logged with the
    /// SID and domain and rethrown as RetrieveGroupError.
    /// </summary>
    public Task<DirectoryGroup?> GetGroupAsync(DirectoryIdentifier directoryIdentifier)
    {
        try
        {
            using var group = ActiveDirectoryHelper.GetGroupBySid(directoryIdentifier.Domain, directoryIdentifier.Value);

            // The DTO is built inside the using scope, before the wrapper and its principal are
            // disposed.
            return Task.FromResult(group.Principal.IsAllowed() ? group.Principal.ToDirectoryGroupDto(directoryIdentifier.Domain) : null);
        }
        catch (Exception exception)
        {
            _logger.LogError(
                exception,
                "Error retrieving group with SID '{directoryIdentifierValue}' from '{directoryIdentifierDomain}'.",
                directoryIdentifier.Value.AsNotPii(),
                directoryIdentifier.Domain.AsNotPii());

            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.RetrieveGroupError, exception);
        }
    }

    /// <summary>
    /// Same flow as the SID overload, but matches on sAMAccountName within the given domain.
    /// </summary>
    public Task<DirectoryGroup?> GetGroupAsync(DirectoryName directoryName)
    {
        try
        {
            using var group = ActiveDirectoryHelper.GetGroupBySam(directoryName.Domain, directoryName.Value);

            return Task.FromResult(group.Principal.IsAllowed() ? group.Principal.ToDirectoryGroupDto(directoryName.Domain) : null);
        }
        catch (Exception exception)
        {
            _logger.LogError(
                exception,
                "Error retrieving group with SamAccountName '{directoryNameValue}' from '{directoryNameDomain}'.",
                directoryName.Value.AsNotPii(),
                directoryName.Domain.AsNotPii());

            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.RetrieveGroupError, exception);
        }
    }

    /// <summary>
    /// Unlike the group lookups, users are not passed through IsAllowed. A missing principal simply
    /// yields null.
    /// </summary>
    public Task<DirectoryUser?> GetUserAsync(DirectoryIdentifier directoryIdentifier)
    {
        try
        {
            using var user = ActiveDirectoryHelper.GetUserBySid(directoryIdentifier.Domain, directoryIdentifier.Value);

            return Task.FromResult(user.Principal?.ToDirectoryUserDto(directoryIdentifier.Domain));
        }
        catch (Exception exception)
        {
            _logger.LogError(
                exception,
                "Error retrieving user with SID '{directoryIdentifierValue}' from '{directoryIdentifierDomain}'.",
                directoryIdentifier.Value.AsNotPii(),
                directoryIdentifier.Domain.AsNotPii());

            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.RetrieveUserError, exception);
        }
    }

    public Task<DirectoryUser?> GetUserAsync(DirectoryName directoryName)
    {
        try
        {
            using var user = ActiveDirectoryHelper.GetUserBySam(directoryName.Domain, directoryName.Value);

            return Task.FromResult(user.Principal?.ToDirectoryUserDto(directoryName.Domain));
        }
        catch (Exception exception)
        {
            _logger.LogError(
                exception,
                "Error retrieving user with SamAccountName '{directoryName.Value}' from '{directoryName.Domain}'.",
                directoryName.Value.AsNotPii(),
                directoryName.Domain.AsNotPii());

            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.RetrieveUserError, exception);
        }
    }

    /// <summary>
    /// Only the exact, case-sensitive setting "TokenGroups" selects the tokenGroups path; any other
    /// value, including null, uses the cached authorization-groups path. The tokenGroups path
    /// passes a null name so the objectSid filter is used, never consults the cache, and ignores
    /// the token.
    /// </summary>
    public async Task<IEnumerable<DirectoryGroup>> GetUserGroupsAsync(DirectoryIdentifier directoryIdentifier, IEnumerable<DirectoryIdentifier>? groupIdentifiers = default, CancellationToken token = default)
    {
        try
        {
            if (_directorySettings.GroupMembershipFetchStrategy == "TokenGroups")
            {
                return GetGroupsByUserTokenGroups(directoryIdentifier.Domain, null, directoryIdentifier.Value, groupIdentifiers);
            }

            return await GetGroupsByUserPrincipal(directoryIdentifier.Domain, () => ActiveDirectoryHelper.GetUserBySid(directoryIdentifier.Domain, directoryIdentifier.Value), token);
        }
        catch (Exception exception)
        {
            _logger.LogError(
                exception,
                "Error retrieving AD security groups for {directoryIdentifier.Value}.",
                directoryIdentifier.Value.AsNotPii());

            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.RetrieveGroupError, exception);
        }
    }

    public async Task<IEnumerable<DirectoryScope>> GetScopesAsync(string domainName, IDomainResolver domainResolver, IEnumerable<string>? domainFilter, CancellationToken token)
    {
        var safeDomainFilter = domainFilter ?? Enumerable.Empty<string>();

        // A zero or negative expiration disables caching, so every call queries AD directly.
        if (_directorySettings.CacheExpirationTimeSeconds <= 0)
        {
            return GetScopesInternal(domainName, domainResolver, safeDomainFilter);
        }

        var domains = await _domainCache.GetAsync(DomainCacheKey, token);

        if (domains != null)
        {
            // Stale-while-revalidate: the caller gets the cached list immediately and this
            // fire-and-forget task reloads it from AD.
            _ = Task.Run(async () =>
            {
                // Sets the flag from 0 to 1 atomically. A caller that finds it already 1 skips its
                // refresh, so concurrent hits start only one reload.
                if (Interlocked.CompareExchange(ref DomainRefreshInProgress, 1, 0) != 0)
                {
                    return;
                }

                try
                {
                    IEnumerable<DirectoryScope> domains = GetScopesInternal(domainName, domainResolver, safeDomainFilter);

                    await _domainCache.SetAsync(DomainCacheKey, domains, TimeSpan.FromSeconds(_directorySettings.CacheExpirationTimeSeconds), token);
                }
                catch (Exception exception)
                {
                    _logger.LogError(exception, "Error while async refreshing AD domains");
                }

                // The catch swallows reload errors, so the flag is cleared after both success and
                // failure and a later hit can try again.
                Interlocked.Exchange(ref DomainRefreshInProgress, 0);
            });

            return domains;
        }

        // On a miss the list is loaded synchronously and stored. The flag is not checked here, so
        // concurrent misses each query AD.
        domains = GetScopesInternal(domainName, domainResolver, safeDomainFilter);

        await _domainCache.SetAsync(DomainCacheKey, domains, TimeSpan.FromSeconds(_directorySettings.CacheExpirationTimeSeconds), token);

        return domains;
    }

    public Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(string? domainName, string input, int pageSize, SearchContext searchContext)
    {
        // Input shorter than the configured minimum returns an empty list without contacting AD;
        // for example, with a minimum of 3, "ab" finds nothing.
        if (input.Length < _directorySettings.SearchInputMinimumLength)
        {
            return ListResult<DirectoryEntityInfo>();
        }

        var timeLimitSeconds = _directorySettings.SearchResultsTimeLimitSeconds;

        try
        {
            using var domain = ActiveDirectoryHelper.GetDomain(domainName!);

            // SizeLimit caps the number of entries at pageSize, and ServerTimeLimit bounds how
            // long the server spends on the search.
            using var searcher = new DirectorySearcher(domain.GetDirectoryEntry(), GetSearchFilter(input, searchContext))
            {
                SizeLimit = pageSize,
                ServerTimeLimit = TimeSpan.FromSeconds(timeLimitSeconds)
            };

            searcher.PropertiesToLoad.AddRange(ActiveDirectoryConstants.PropertyNames);

            using var searchResults = searcher.FindAll();

            // Results are materialized into an ImmutableList here, before the using declaration
            // disposes searchResults. Entries rejected by IsAllowed are dropped.
            var results = searchResults
                .AsSafeEnumerable<SearchResult>(_logger)
                .Where(x => x.IsAllowed())
                .Select(x => x.ToDirectoryEntityInfo(domainName!))
                .ToImmutableList();

            return ListResult(results);
        }
        catch (Exception exception)
        {
            // The domain is logged as non-PII, but the search text is marked as PII.
            _logger.LogError(exception, "Error searching in '{domainName}' for '{input}'.", domainName.AsNotPii(), input.AsPii());

            throw new DirectoryAdapterException(DirectoryAdapterErrorCode.SearchError, exception);
        }
    }

    /// <summary>
    /// Returns null both for an empty name and when the domain cannot be reached, logging the
    /// latter instead of throwing. A found domain is marked IsDefault.
    /// </summary>
    public DirectoryScope? GetConfiguredDomain(string DomainName, IDomainResolver domainResolver)
    {
        if (string.IsNullOrEmpty(DomainName))
        {
            return null;
        }

        try
        {
            var domain = ActiveDirectoryHelper.GetDomain(DomainName).ToDirectoryDomain(domainResolver);
            domain.IsDefault = true;
            return domain;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "The configured domain '{DomainName}' is not accessible.", DomainName.AsNotPii());
            return null;
        }
    }

    /// <summary>
    /// Uses the domain of the current security context. Failure is logged and yields null, not an
    /// exception.
    /// </summary>
    public DirectoryScope? GetEnvironmentDomain(IDomainResolver domainResolver)
    {
        try
        {
            var domain = Domain.GetCurrentDomain().ToDirectoryDomain(domainResolver);
            domain.IsDefault = true;
            return domain;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "The environment domain is not accessible.");
            return null;
        }
    }

    /// <summary>
    /// Combines the names of the forest's domains, trusted domains and trusted-forest domains.
    /// Union removes exact duplicates using the default string comparison, while the filter matches
    /// case-insensitively, and an empty filter keeps every name. Scopes that DirectoryScope.Create
    /// returns as null are dropped.
    /// </summary>
    public IEnumerable<DirectoryScope> GetScopesInternal(string? domainName, IDomainResolver domainResolver, IEnumerable<string> domainFilter)
    {
        try
        {
            using var domain = ActiveDirectoryHelper.GetDomain(domainName!);

            return domain.Forest.Domains
                .AsSafeEnumerable<Domain>(_logger)
                .Select(d => d.Name)
                .Union(ActiveDirectoryHelper.GetTrustedDomainNames(domain, _logger))
                .Union(ActiveDirectoryHelper.GetTrustedForestDomainNames(domain, _logger))
                .Where(d => !domainFilter.Any() || domainFilter.Contains(d, StringComparer.OrdinalIgnoreCase))
                .Select(d => DirectoryScope.Create(d, domainName!, domainResolver)!)
                .Where(d => d != null)
                .ToImmutableList();
        }
        catch (Exception exception)
        {
            _logger.LogError(exception, "Error retrieving domains.");

            // An unreachable domain yields an empty list rather than an error. For example,
            // ActiveDirectoryObjectNotFoundException gives an empty list, MultipleMatchesException
            // throws MultipleMatchesError, and any other exception throws SearchError.
            if (!IsDomainUnreachable(exception))
            {
                throw GetRelevantException(exception, DirectoryAdapterErrorCode.SearchError);
            }

            return Enumerable.Empty<DirectoryScope>();
        }
    }

    private static Task<IEnumerable<T>> ListResult<T>() => Task.FromResult<IEnumerable<T>>(ImmutableList.Create<T>());

    /// <summary>
    /// Every clause is a prefix match: the escaped input followed by a literal *. For example,
    /// input "jo" in the Users context produces (sAMAccountName=jo*), (givenName=jo*), (sn=jo*) and
    /// (mail=jo*) combined with OR. The Users and fallback filters also exclude entries that match
    /// the negated userAccountControl clause; the Groups filter does not.
    /// </summary>
    private static string GetSearchFilter(string input, SearchContext context)
    {
        var value = EscapeLdapFilterValue(input);

        // The discard arm covers SearchContext.All and any other value.
        return context switch
        {
            SearchContext.Users => "(&(objectCategory=user)(|" +
                                   $"(sAMAccountName={value}*)" +
                                   $"(givenName={value}*)" +
                                   $"(sn={value}*)" +
                                   $"(mail={value}*)" +
                                   ")(!userAccountControl:1.2.840.113556.1.4.803:=2))",

            SearchContext.Groups => "(&(objectCategory=group)(|" +
                                    $"(sAMAccountName={value}*)" +
                                    $"(name={value}*)" +
                                    "))",

            // All
            _ => "(&(|(objectCategory=group)(objectCategory=user))(|" +
                 $"(sAMAccountName={value}*)" +
                 $"(name={value}*)" +
                 $"(givenName={value}*)" +
                 $"(sn={value}*)" +
                 $"(mail={value}*)" +
                 ")(!userAccountControl:1.2.840.113556.1.4.803:=2))"
        };
    }

    /// <summary>
    /// Replaces each LDAP filter special character with a backslash and two hex digits, so user
    /// input is matched literally and a typed * cannot act as a wildcard. The single pass never
    /// re-escapes its own output; for example, "a*b(" becomes "a\2ab\28". Null and empty input both
    /// return an empty string.
    /// </summary>
    private static string EscapeLdapFilterValue(string? value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return value ?? string.Empty;
        }

        var builder = new StringBuilder(value.Length);

        foreach (var c in value)
        {
            switch (c)
            {
                case '\\':
                    builder.Append(@"\5c");
                    break;
                case '*':
                    builder.Append(@"\2a");
                    break;
                case '(':
                    builder.Append(@"\28");
                    break;
                case ')':
                    builder.Append(@"\29");
                    break;
                case '\0':
                    builder.Append(@"\00");
                    break;
                default:
                    builder.Append(c);
                    break;
            }
        }

        return builder.ToString();
    }

    private static Task<IEnumerable<T>> ListResult<T>(ImmutableList<T> x) => Task.FromResult<IEnumerable<T>>(x);

    /// <summary>
    /// Finds one user entry by objectSid when an identifier is given, otherwise by samAccountName,
    /// then reads that user's tokenGroups. If no entry matches, the result is an empty list.
    /// </summary>
    private static IEnumerable<DirectoryGroup> GetGroupsByUserTokenGroups(
        string? domainName,
        string? name,
        string? identifier,
        IEnumerable<DirectoryIdentifier>? groupIdentifiers)
    {
        using var domain = ActiveDirectoryHelper.GetDomain(domainName!);

        using var searcher = new DirectorySearcher(domain.GetDirectoryEntry(), identifier != null ? $"(objectSid={EscapeLdapFilterValue(identifier)})" : $"(samAccountName={EscapeLdapFilterValue(name)})");

        var groups = new List<DirectoryGroup>();

        searcher.PropertiesToLoad.Add("displayName");

        var result = searcher.FindOne();

        if (result is not null)
        {
            using var user = result.GetDirectoryEntry();

            // tokenGroups is a computed attribute that must be requested explicitly, so it is
            // loaded here before being read.
            user.RefreshCache(new[] { "tokenGroups" });

            foreach (byte[] bytes in user.Properties["tokenGroups"])
            {
                // Each value is a binary SID, converted to its string form for comparison and
                // output.
                var groupSid = new SecurityIdentifier(bytes, 0);

                // A null groupIdentifiers keeps every group, while an empty sequence keeps none.
                // Matching compares SID strings exactly.
                if (groupIdentifiers == null || groupIdentifiers.Any(id => id.Value == groupSid.Value))
                {
                    groups.Add(new DirectoryGroup
                    {
                        Source = "ad",
                        Identifier = ActiveDirectoryHelper.AddDomainToName(domainName, groupSid.Value)
                    });
                }
            }
        }

        return groups;
    }

    /// <summary>
    /// A null principal or a non-positive expiration bypasses the cache. On a miss the groups are
    /// loaded and stored; on a hit the cached list is returned and a background reload overwrites
    /// it. No in-progress flag is used here, so every hit starts its own reload.
    /// </summary>
    private async Task<IEnumerable<DirectoryGroup>> GetGroupsByUserPrincipal(string? domain, Func<PrincipalWrapper<UserPrincipal>> principalFunc, CancellationToken token)
    {
        using var principalWrapper = principalFunc();
        var principal = principalWrapper.Principal;

        if (principal == null || _directorySettings.AuthorizationGroupsCacheExpireHours <= 0)
        {
            return GetGroupsByUserPrincipalInternal(domain, principal);
        }

        // Keys on the SID when present, otherwise on the SamAccountName, plus the domain.
        var cacheKey = $"{UserGroupsCacheKeyPrefix}:{principal.Sid?.Value ?? principal.SamAccountName}@{domain}";

        var groups = await _userGroupsCache.GetAsync(cacheKey, token);

        if (groups == null)
        {
            var groupsSync = GetGroupsByUserPrincipalInternal(domain, principal);
            await _userGroupsCache.SetAsync(cacheKey, groupsSync, TimeSpan.FromHours(_directorySettings.AuthorizationGroupsCacheExpireHours), token);
            return groupsSync;
        }

        _ = Task.Run(async () =>
        {
            // The outer wrapper is disposed when this method returns, possibly before the task
            // runs, so a fresh principal is fetched through principalFunc.
            using var principalAsyncWrapper = principalFunc();
            var principalAsync = principalAsyncWrapper.Principal;
            try
            {
                var groupsAsync = GetGroupsByUserPrincipalInternal(domain, principalAsync);
                await _userGroupsCache.SetAsync(cacheKey, groupsAsync, TimeSpan.FromHours(_directorySettings.AuthorizationGroupsCacheExpireHours), token);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error while async refreshing AD AuthorizationGroups Cache for {cacheKey}", cacheKey.AsNotPii());
            }
        });

        return groups;
    }

    /// <summary>
    /// Returns an empty list when the principal is null. Groups are enumerated through
    /// AsSafeEnumerable with the logger, and groups whose DTO conversion returns null are dropped.
    /// </summary>
    private IEnumerable<DirectoryGroup> GetGroupsByUserPrincipalInternal(string? domain, UserPrincipal? principal)
    {
        using var authorizationGroups = principal?.GetAuthorizationGroups();

        return authorizationGroups?
               .AsSafeEnumerable<GroupPrincipal>(_logger)
               .Select(x => x.ToDirectoryGroupDto(domain!))
               .Where(x => x != null)
               .ToImmutableList()
               ?? ImmutableList.Create<DirectoryGroup>();
    }

    /// <summary>
    /// These two exception types are treated as an unreachable domain, which GetScopesInternal
    /// turns into an empty result.
    /// </summary>
    private static bool IsDomainUnreachable(Exception exception) => exception is ActiveDirectoryObjectNotFoundException or PrincipalServerDownException;

    /// <summary>
    /// MultipleMatchesException keeps its own error code; every other exception gets the code the
    /// caller supplies.
    /// </summary>
    private static DirectoryAdapterException GetRelevantException(Exception exception, DirectoryAdapterErrorCode errorCode)
    {
        return exception switch
        {
            MultipleMatchesException => new DirectoryAdapterException(DirectoryAdapterErrorCode.MultipleMatchesError, exception),
            _ => new DirectoryAdapterException(errorCode, exception)
        };
    }
}
