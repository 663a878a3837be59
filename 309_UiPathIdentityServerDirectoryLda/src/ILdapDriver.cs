/*
 * Declares retrying LDAP access per domain: RetryAsync runs a caller's action against an
 * ILdapClient for the named domain, and three helpers fetch one entity, a paged list or a keyed
 * map by LDAP filter.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using EInfo = UiPath.IdentityServer.Directory.Abstractions.DataContracts.DirectoryEntityInfo;
using EType = UiPath.IdentityServer.Directory.Abstractions.DataContracts.DirectoryEntityType;

namespace UiPath.IdentityServer.Directory.LdapAD;

public interface ILdapDriver
{
    Task<T> RetryAsync<T>(string domainName, Func<ILdapClient, Task<T>> action);

    Task<DirectoryEntity> GetEntityWithRetryAsync
        (string domainName, string ldapFilter, EType entityType, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other two lookups, this one takes an explicit page size and returns EInfo records
    /// rather than DirectoryEntity objects.
    /// </summary>
    Task<IEnumerable<EInfo>> GetEntitiesWithRetryAsync
        (string domainName, string ldapFilter, int pageSize, CancellationToken cancellationToken = default);

    Task<IDictionary<string, DirectoryEntity>> GetEntitiesMapWithRetryAsync
        (string domainName, string ldapFilter, EType entityType, Dictionary<string, string> ids, CancellationToken cancellationToken = default);
}
