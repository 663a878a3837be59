/*
 * Looks up users, groups, computers and domains in Active Directory and searches it by name
 * prefix, turning each principal or search result into a DTO for the caller. The default domain is
 * the configured one, or else the domain of the current context; each is found on first use and
 * then kept. Every lookup opens a helper wrapper, reads from it and disposes it. On failure the
 * error is logged, an unreachable domain gives null or an empty list, and other errors become a
 * BadRequestException. Group membership is read either from the tokenGroups attribute or from
 * authorization groups, and the latter uses a cache that returns the stored list at once and
 * refreshes it in the background.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.DirectoryServices.ActiveDirectory;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading.Tasks;
using Abp.Runtime.Caching;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.Core.Authorization;
using UiPath.Orchestrator.Core.DirectoryService;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Core.ActiveDirectory
{
    public sealed class ActiveDirectoryClient : IDirectoryClient, IActiveDirectoryClient
    {
        private readonly IDomainResolver _domainResolver;
        private readonly ILogger _logger;
        private readonly WindowsAuthSettings _windowsAuthSettings;
        private readonly DirectorySettings _directorySettings;
        /// <summary>
        /// Domain lists, keyed by the environment domain's name.
        /// </summary>
        private readonly ITypedCache<string, IReadOnlyList<DomainDto>> _cache;
        /// <summary>
        /// Authorization group lists per user, keyed as "sid-or-sam@domain" by
        /// GetGroupsByUserPrincipal.
        /// </summary>
        private readonly ITypedCache<string, IReadOnlyList<DirectoryGroupDto>> _authorizationGroupsCache;

        /// <summary>
        /// Backing fields for the lazy domain properties. A null result is not remembered, so a
        /// failed lookup runs again, and logs again, on the next access.
        /// </summary>
        private DomainDto _environmentDomain;
        private DomainDto _configuredDomain;

        public ActiveDirectoryClient(IDomainResolver domainResolver,
            ILogger logger,
            ICacheManager cacheManager,
            IOptions<WindowsAuthSettings> windowsAuthSettings,
            IOptions<DirectorySettings> directorySettings)
        {
            // Both caches come from the shared cache manager under fixed names, so every instance
            // of this client reads and writes the same entries.
            _cache = cacheManager.GetCache<string, IReadOnlyList<DomainDto>>(UiPathConsts.ActiveDirectoryDomainsCacheName);
            _authorizationGroupsCache = cacheManager.GetCache<string, IReadOnlyList<DirectoryGroupDto>>(UiPathConsts.ActiveDirectoryAuthorizationGroupsCacheName);
            _domainResolver = domainResolver;
            _logger = logger;
            // Option values are read once here, so each instance keeps the settings it was built
            // with.
            _windowsAuthSettings = windowsAuthSettings.Value;
            _directorySettings = directorySettings.Value;
        }

        /// <summary>
        /// A configured domain takes precedence, and the environment domain is only resolved when
        /// no configured domain is available.
        /// </summary>
        public DomainDto DefaultDomain => ConfiguredDomain ?? EnvironmentDomain;

        private DomainDto ConfiguredDomain => _configuredDomain ??= GetConfiguredDomain();

        private DomainDto EnvironmentDomain => _environmentDomain ??= GetEnvironmentDomain();

        public async Task<IReadOnlyList<DomainDto>> GetDomainsAsync()
        {
            // The domain list hangs off the environment domain even when a configured domain
            // exists, so without a reachable environment domain no domains are returned at all.
            if (EnvironmentDomain == null)
            {
                _logger.Error("Domain is not configured or not accessible. Application expects the host machine is added to a Domain.");
                return Array.Empty<DomainDto>();
            }

            try
            {
                // The factory runs only when the environment domain's name has no cached entry, so
                // the forest and trust walk happens once per cache lifetime.
                return await _cache.GetAsync(EnvironmentDomain.Name, key =>
                {
                    using Domain domain = ActiveDirectoryHelper.GetDomain(key);
                    // Union removes duplicate names, so a domain that is both in the forest and
                    // trusted appears once.
                    IEnumerable<string> otherDomains = domain.Forest.Domains.AsSafeEnumerable<Domain>(_logger).Select(d => d.Name)
                        .Union(ActiveDirectoryHelper.GetTrustedDomainNames(domain, _logger))
                        .Union(ActiveDirectoryHelper.GetTrustedForestDomainNames(domain, _logger));

                    // DomainDto.Create gets the default domain's name with each candidate, and
                    // candidates for which it returns null are dropped.
                    IReadOnlyList<DomainDto> allDomains = otherDomains
                        .Select(d => DomainDto.Create(d, DefaultDomain.Name, _domainResolver))
                        .Where(d => d != null)
                        .ToImmutableList();

                    return Task.FromResult(allDomains);
                });
            }
            catch (Exception e)
            {
                _logger.Error("Error retrieving domains.", e);

                // ActiveDirectoryObjectNotFoundException or PrincipalServerDownException yields an
                // empty list. Any other error is rethrown as a BadRequestException, with no search
                // criteria for the message.
                if (IsDomainUnreachable(e))
                {
                    return ImmutableList<DomainDto>.Empty;
                }

                throw GetRelevantException(e, null);
            }
        }

        public Task<DirectoryUserDto> GetUserByIdentifierAsync(string domain, string identifier)
        {
            try
            {
                // The wrapper is disposed when the try block exits, so the DTO must be built
                // before returning.
                using var wrapper = ActiveDirectoryHelper.GetUserBySid(domain, identifier);
                // No matching user gives a null principal and therefore a null result rather than
                // an error.
                DirectoryUserDto dto = wrapper.Principal?.ToDirectoryUserDto(domain);

                return Task.FromResult(dto);
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving user with SID '{identifier}' from '{domain}'.", e);
                if (IsDomainUnreachable(e))
                {
                    return Task.FromResult<DirectoryUserDto>(null);
                }

                throw GetRelevantException(e, identifier);
            }
        }

        public Task<DirectoryUserDto> GetUserByNameAsync(string domain, string name)
        {
            try
            {
                using var wrapper = ActiveDirectoryHelper.GetUserBySam(domain, name);
                DirectoryUserDto dto = wrapper.Principal?.ToDirectoryUserDto(domain);

                return Task.FromResult(dto);
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving user with SamAccountName '{name}' from '{domain}'.", e);
                if (IsDomainUnreachable(e))
                {
                    return Task.FromResult<DirectoryUserDto>(null);
                }

                throw GetRelevantException(e, name);
            }
        }

        public Task<DirectoryGroupDto> GetGroupByIdentifierAsync(string domain, string identifier)
        {
            try
            {
                using var wrapper = ActiveDirectoryHelper.GetGroupBySid(domain, identifier);
                GroupPrincipal principal = wrapper.Principal;

                // A group for which IsAllowed is false yields null, the same as a missing group,
                // so callers cannot tell the two apart.
                DirectoryGroupDto dto = principal.IsAllowed()
                    ? principal.ToDirectoryGroupDto(domain)
                    : null;

                return Task.FromResult(dto);
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving group with SID '{identifier}' from '{domain}'.", e);
                if (IsDomainUnreachable(e))
                {
                    return Task.FromResult<DirectoryGroupDto>(null);
                }

                throw GetRelevantException(e, identifier);
            }
        }

        public Task<DirectoryGroupDto> GetGroupByNameAsync(string domain, string name)
        {
            try
            {
                using var wrapper = ActiveDirectoryHelper.GetGroupBySam(domain, name);
                GroupPrincipal principal = wrapper.Principal;

                DirectoryGroupDto dto = principal.IsAllowed()
                    ? principal.ToDirectoryGroupDto(domain)
                    : null;

                return Task.FromResult(dto);
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving group with SamAccountName '{name}' from '{domain}'.", e);
                if (IsDomainUnreachable(e))
                {
                    return Task.FromResult<DirectoryGroupDto>(null);
                }

                throw GetRelevantException(e, name);
            }
        }

        public DirectoryMachineDto GetMachineByIdentifier(string domain, string identifier)
        {
            try
            {
                using var wrapper = ActiveDirectoryHelper.GetComputerBySid(domain, identifier);
                // This method and GetMachineByName return directly rather than a Task, but follow
                // the same null-on-miss and null-on-unreachable rules.
                DirectoryMachineDto dto = wrapper.Principal?.ToDirectoryMachineDto(domain);

                return dto;
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving computer with SID '{identifier}' from '{domain}'.", e);
                if (IsDomainUnreachable(e))
                {
                    return null;
                }

                throw GetRelevantException(e, identifier);
            }
        }

        public DirectoryMachineDto GetMachineByName(string domain, string name)
        {
            try
            {
                using var wrapper = ActiveDirectoryHelper.GetComputerBySam(domain, name);
                DirectoryMachineDto dto = wrapper.Principal?.ToDirectoryMachineDto(domain);

                return dto;
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving computer with SamAccountName '{name}' from '{domain}'.", e);
                if (IsDomainUnreachable(e))
                {
                    return null;
                }

                throw GetRelevantException(e, name);
            }
        }

        public Task<IReadOnlyList<DirectoryGroupDto>> GetGroupsByUserIdentifierAsync(string domain, string identifier)
        {
            try
            {
                // The strategy name is compared exactly, case included, with "TokenGroups". Any
                // other value, including null, uses the authorization group path.
                return Task.FromResult(
                    _windowsAuthSettings.GroupMembershipFetchStrategy == "TokenGroups"
                        ? GetGroupsByUserTokenGroups(domain, null, identifier)
                        : GetGroupsByUserPrincipal(domain, () => ActiveDirectoryHelper.GetUserBySid(domain, identifier)));
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving AD security groups for {identifier}.", e);
                // Since PrincipalException is the base of PrincipalServerDownException and
                // MultipleMatchesException, this catch turns more cases into an empty list than
                // the single-object lookups do.
                if (IsDirectoryException(e))
                {
                    return ListResult<DirectoryGroupDto>();
                }

                throw GetRelevantException(e, identifier);
            }
        }

        public Task<IReadOnlyList<DirectoryGroupDto>> GetGroupsByUserNameAsync(string domain, string name)
        {
            try
            {
                return Task.FromResult(
                    _windowsAuthSettings.GroupMembershipFetchStrategy == "TokenGroups"
                        ? GetGroupsByUserTokenGroups(domain, name, null)
                        : GetGroupsByUserPrincipal(domain, () => ActiveDirectoryHelper.GetUserBySam(domain, name)));
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving AD security groups for {name}.", e);
                if (IsDirectoryException(e))
                {
                    return ListResult<DirectoryGroupDto>();
                }

                throw GetRelevantException(e, name);
            }
        }

        public Task<IReadOnlyList<DirectoryUserDto>> GetUsersByGroupAsync(string domain, string name)
        {
            try
            {
                using var wrapper = ActiveDirectoryHelper.GetGroupBySam(domain, name);
                GroupPrincipal principal = wrapper.Principal;

                // GetMembers(true) expands nested groups, so indirect members are included. A
                // missing group leaves users null, and a null list is then returned.
                var users = principal?.GetMembers(true)
                    .AsSafeEnumerable<UserPrincipal>(_logger)
                    .Select(x => x.ToDirectoryUserDto(domain))
                    .Where(x => x != null)
                    .ToImmutableList();

                return ListResult(users);
            }
            catch (Exception e)
            {
                _logger.Error($"Error retrieving group with SamAccountName '{name}' from '{domain}'.", e);
                if (IsDomainUnreachable(e))
                {
                    return ListResult<DirectoryUserDto>();
                }

                throw GetRelevantException(e, name);
            }
        }

        public Task<IReadOnlyList<DirectoryObjectDto>> SearchAsync(string domainName, string input, SearchContext context)
        {
            // Inputs shorter than the configured minimum return an empty list before validation.
            // For example, with a minimum of 3, "a(" gives an empty result rather than a bad
            // request.
            if (input.Length < _directorySettings.SearchInputMinimumLength)
            {
                return ListResult<DirectoryObjectDto>();
            }

            int sizeLimit = _directorySettings.SearchResultsSizeLimit;
            int timeLimit = _directorySettings.SearchResultsTimeLimit;

            // Validation runs outside the try block, so its BadRequestException reaches the caller
            // unchanged instead of going through GetRelevantException.
            ValidateSearchInput(input);

            var filter = GetSearchFilter(input, context);

            try
            {
                using var domain = ActiveDirectoryHelper.GetDomain(domainName);
                // SizeLimit caps the number of returned entries, and ServerTimeLimit is taken in
                // whole seconds from the settings.
                using var searcher = new DirectorySearcher(domain.GetDirectoryEntry())
                {
                    Filter = filter,
                    SizeLimit = sizeLimit,
                    ServerTimeLimit = TimeSpan.FromSeconds(timeLimit)
                };

                // Only the listed attributes are fetched, so the DTO conversion below can rely on
                // nothing else being loaded.
                searcher.PropertiesToLoad.AddRange(ActiveDirectoryConstants.PropertyNames);

                // The result collection holds unmanaged resources and is disposed with the using
                // declaration, so results are materialized into the immutable list first.
                using var searchResults = searcher.FindAll();
                var results = searchResults
                    .AsSafeEnumerable<SearchResult>(_logger)
                    .Where(x => x.IsAllowed())
                    .Select(x => x.ToDirectoryObjectDto(domainName))
                    .ToImmutableList();

                return ListResult(results);
            }
            catch (Exception e)
            {
                _logger.Error($"Error searching in '{domainName}' for '{input}'.", e);
                if (IsDomainUnreachable(e))
                {
                    return ListResult<DirectoryObjectDto>();
                }

                throw GetRelevantException(e, input);
            }

            static void ValidateSearchInput(string input)
            {
                // These include the characters that carry meaning in an LDAP filter, such as
                // parentheses, asterisk and backslash. The input is put into the filter without
                // escaping, so rejecting them here keeps the filter structure fixed.
                char[] invalid = new[] { '"', '/', '\\', '|', '=', '*', '<', '>', '(', ')', '+', ';', ':', '[', ']' };

                if (input.IndexOfAny(invalid) >= 0)
                {
                    throw new BadRequestException(ErrorCode.InvalidArgument, LocalizableMessage.Create("InvalidArgument", new object[] { input }))
                    {
                        Details = "The input contains illegal characters"
                    };
                }
            }

            static string GetSearchFilter(string input, SearchContext context)
            {
                // Each clause matches by prefix. For example, Users with input "jo" gives
                // "(&(objectCategory=user)(|(sAMAccountName=jo*)(givenName=jo*)(sn=jo*)(mail=jo*)))".
                // Any context other than Users or Groups searches both object kinds over the union
                // of attributes.
                return context switch
                {
                    SearchContext.Users =>
                        "(&(objectCategory=user)" +
                        $"(|(sAMAccountName={input}*)" +
                        $"(givenName={input}*)" +
                        $"(sn={input}*)" +
                        $"(mail={input}*)))",

                    SearchContext.Groups =>
                        "(&(objectCategory=group)" +
                        $"(|(sAMAccountName={input}*)" +
                        $"(name={input}*)))",

                    _ =>
                        "(&(|(objectCategory=group)(objectCategory=user))" +
                        $"(|(sAMAccountName={input}*)" +
                        $"(name={input}*)" +
                        $"(givenName={input}*)" +
                        $"(sn={input}*)" +
                        $"(mail={input}*)))"
                };
            }
        }

        /// <summary>
        /// Broader test used by the group membership lookups: object not found, or any
        /// PrincipalException.
        /// </summary>
        private static bool IsDirectoryException(Exception exception) =>
            exception is ActiveDirectoryObjectNotFoundException ||
            exception is PrincipalException;

        /// <summary>
        /// Narrower test used by the single-object lookups and search. Only a missing domain or a
        /// down server is treated as "nothing found".
        /// </summary>
        private static bool IsDomainUnreachable(Exception exception) =>
            exception is ActiveDirectoryObjectNotFoundException ||
            exception is PrincipalServerDownException;

        /// <summary>
        /// Casts so that both overloads produce the same Task type the interface methods return.
        /// </summary>
        private static Task<IReadOnlyList<T>> ListResult<T>(ImmutableList<T> x) =>
            Task.FromResult((IReadOnlyList<T>) x);

        private static Task<IReadOnlyList<T>> ListResult<T>() =>
            Task.FromResult((IReadOnlyList<T>) ImmutableList.Create<T>());

        /// <summary>
        /// Exactly one of samAccountName and identifier is expected, and identifier wins when it is
        /// non-null.
        /// </summary>
        private IReadOnlyList<DirectoryGroupDto> GetGroupsByUserTokenGroups(string domainName, string samAccountName, string identifier)
        {
            using var domain = ActiveDirectoryHelper.GetDomain(domainName);
            using var searcher = new DirectorySearcher(domain.GetDirectoryEntry())
            {
                Filter = identifier != null
                    ? $"(objectSid={EscapeFilterValue(identifier)})"
                    : $"(samAccountName={EscapeFilterValue(samAccountName)})"
            };

            var groups = new List<DirectoryGroupDto>();

            searcher.PropertiesToLoad.Add("displayName");
            // FindOne returns null when nothing matches, which leaves the group list empty instead
            // of throwing.
            var result = searcher.FindOne();
            if (result != null)
            {
                using var entry = result.GetDirectoryEntry();

                // tokenGroups is a constructed attribute that the directory computes only when it
                // is asked for explicitly, so it has to be refreshed on the entry before
                // Properties can return it.
                entry.RefreshCache(new[] { "tokenGroups" });

                // Each value is a binary SID, including groups gained through nesting, and is
                // turned into its string form. Only Identifier is filled, unlike the principal
                // path, which builds full group DTOs.
                foreach (byte[] tokenGroup in entry.Properties["tokenGroups"])
                {
                    var sid = new SecurityIdentifier(tokenGroup, 0);

                    groups.Add(new DirectoryGroupDto { Identifier = sid.Value });
                }
            }

            return groups;
        }

        /// <summary>
        /// Replaces each filter-special character with a backslash and its two-digit hex code, for
        /// example "a*b" becomes "a\2ab". Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        builder.Append("\\5c");
                        break;
                    case '*':
                        builder.Append("\\2a");
                        break;
                    case '(':
                        builder.Append("\\28");
                        break;
                    case ')':
                        builder.Append("\\29");
                        break;
                    case '\0':
                        builder.Append("\\00");
                        break;
                    default:
                        builder.Append(c);
                        break;
                }
            }

            return builder.ToString();
        }

        private DomainDto GetEnvironmentDomain()
        {
            try
            {
                // Any failure, including a process not joined to a domain, is logged and turns
                // into null. GetDomainsAsync then returns an empty list.
                using var domain = Domain.GetCurrentDomain();
                DomainDto dto = domain.ToDomainDto(_domainResolver);
                // Both domain sources mark their DTO as the default, since either one can become
                // DefaultDomain.
                dto.IsDefault = true;
                return dto;
            }
            catch (Exception e)
            {
                _logger.Error("The environment domain is not accessible.", e);
                return null;
            }
        }

        private DomainDto GetConfiguredDomain()
        {
            // No configured name means no configured domain and no log entry. DefaultDomain then
            // falls back to the environment domain.
            if (string.IsNullOrEmpty(_windowsAuthSettings.Domain))
            {
                return null;
            }

            try
            {
                using var domain = ActiveDirectoryHelper.GetDomain(_windowsAuthSettings.Domain);
                DomainDto dto = domain.ToDomainDto(_domainResolver);
                dto.IsDefault = true;
                return dto;
            }
            catch (Exception e)
            {
                _logger.Error($"The configured domain '{_windowsAuthSettings.Domain}' is not accessible.", e);
                return null;
            }
        }

        /// <summary>
        /// Receives a factory rather than a principal because a background refresh needs a fresh
        /// wrapper after this method's wrapper is disposed.
        /// </summary>
        private IReadOnlyList<DirectoryGroupDto> GetGroupsByUserPrincipal(string domain, Func<PrincipalWrapper<UserPrincipal>> principalFunc)
        {
            using var wrapper = principalFunc.Invoke();
            UserPrincipal principal = wrapper.Principal;

            // The cache is bypassed when the user is not found or when the expiry setting is zero
            // or negative. The hours value is only used here as an on/off switch.
            if (principal == null || _windowsAuthSettings.AuthorizationGroupsCacheExpireHours <= 0)
            {
                return GetGroupsByUserPrincipalInternal(domain, principal);
            }

            // The SID is preferred and SamAccountName is used only when there is no SID, so a user
            // with SID "S-x" in "corp" gets the key "S-x@corp".
            var cacheKey = $"{principal.Sid?.Value ?? principal.SamAccountName}@{domain}";
            var result = _authorizationGroupsCache.GetOrDefault(cacheKey);
            // A miss computes the groups synchronously and stores them, so the first call for a
            // user pays the full lookup.
            if (result == null)
            {
                result = GetGroupsByUserPrincipalInternal(domain, principal);
                _authorizationGroupsCache.Set(cacheKey, result);
                return result;
            }

            // A hit returns the stored list at once and starts a refresh that is not awaited.
            // Callers therefore may see group changes only on a later call.
            Task.Run(() =>
            {
                var wrapperInternal = principalFunc.Invoke();
                try
                {
                    var refreshed = GetGroupsByUserPrincipalInternal(domain, wrapperInternal.Principal);
                    _authorizationGroupsCache.Set(cacheKey, refreshed);
                }
                catch (Exception e)
                {
                    // Errors inside the background refresh are only logged, because nothing awaits
                    // this task.
                    _logger.Error("Error while async refreshing AD AuthorizationGroups Cache", e);
                }
                finally
                {
                    // The refresh owns its own wrapper and disposes it here, independent of the
                    // outer using declaration.
                    wrapperInternal?.Dispose();
                }
            });

            return result;
        }

        private IReadOnlyList<DirectoryGroupDto> GetGroupsByUserPrincipalInternal(string domain, UserPrincipal principal)
        {
            using PrincipalSearchResult<Principal> authorizationGroups = principal?.GetAuthorizationGroups();

            return authorizationGroups?.AsSafeEnumerable<GroupPrincipal>(_logger)
                .Select(x => x.ToDirectoryGroupDto(domain))
                .Where(x => x != null)
                .ToImmutableList() ?? ImmutableList<DirectoryGroupDto>.Empty;
        }

        private Exception GetRelevantException(Exception exception, string searchCriteria)
        {
            // Multiple matches mean the criteria were ambiguous. The criteria go into the
            // localized message and the directory's message goes into Details.
            if (exception is MultipleMatchesException)
            {
                return new BadRequestException(ErrorCode.MissingArgumentFormat, LocalizableMessage.Create("InvalidArgument", new object[] { searchCriteria }))
                {
                    Details = exception.Message
                };
            }

            // Every other error is reported as an unknown user and keeps the original exception as
            // the inner exception. This applies even to group, computer and search failures.
            return new BadRequestException(ErrorCode.AD_UnknownUser, (LocalizableMessage)"Auth_InvalidUser", exception);
        }
    }
}
