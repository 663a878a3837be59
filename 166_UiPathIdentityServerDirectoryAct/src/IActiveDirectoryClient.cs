/*
 * Internal contract for Active Directory access: looking up users and groups by identifier or
 * name, listing a user's groups with an optional identifier filter, running paged searches
 * narrowed by SearchContext, and listing the domain scopes reachable from a domain. Every member
 * is asynchronous except the two DirectoryScope getters.
 */
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.Abstractions.Interfaces;

namespace UiPath.IdentityServer.Directory.Active;

internal interface IActiveDirectoryClient
{
    Task<DirectoryUser?> GetUserAsync(DirectoryIdentifier directoryIdentifier);

    Task<DirectoryUser?> GetUserAsync(DirectoryName directoryName);

    Task<DirectoryGroup?> GetGroupAsync(DirectoryIdentifier directoryIdentifier);

    Task<DirectoryGroup?> GetGroupAsync(DirectoryName directoryName);

    Task<IEnumerable<DirectoryGroup>> GetUserGroupsAsync(DirectoryIdentifier directoryIdentifier,
        IEnumerable<DirectoryIdentifier>? groupIdentifiers = null, CancellationToken token = default);

    Task<IEnumerable<DirectoryEntityInfo>> SearchAsync(string domainName, string input, int pageSize,
        SearchContext searchContext);

    Task<IEnumerable<DirectoryScope>> GetScopesAsync(string domainName, IDomainResolver domainResolver,
        IEnumerable<string>? domainFilter = null, CancellationToken token = default);

    DirectoryScope GetConfiguredDomain(string DomainName, IDomainResolver domainResolver);

    DirectoryScope GetEnvironmentDomain(IDomainResolver domainResolver);
}
