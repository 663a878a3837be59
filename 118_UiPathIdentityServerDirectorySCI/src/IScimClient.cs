/*
 * Declares the read contract for a SCIM directory. It covers single user or group lookups by id,
 * filtered and name-based searches that return sequences, a membership query for one user, and
 * bulk lookups that return dictionaries keyed by string. An Initialize method accepts the client
 * settings.
 */
using JsonFlatten;
using Microsoft.Extensions.Logging;
using Microsoft.SystemForCrossDomainIdentityManagement;
using Microsoft.SystemForCrossDomainIdentityManagement.Protocol;
using Microsoft.SystemForCrossDomainIdentityManagement.Schemas;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using UiPath.IdentityServer.Directory.Abstractions;

namespace UiPath.IdentityServer.Directory.SCIM.Read
{
    public interface IScimClient
    {
        /// <summary>
        /// Takes a filter string and a page size, but returns one flat sequence, so any paging
        /// stays inside the implementation.
        /// </summary>
        Task<IEnumerable<Core2UserExtendedSchema>> ReadUsersWithFilterAsync(string filter, int pageSize, CancellationToken ct);
        Task<Core2UserExtendedSchema> ReadUserByIdAsync(string id, CancellationToken ct);
        Task<IEnumerable<Core2UserExtendedSchema>> ReadUsersByNameAsync(string name, CancellationToken ct);
        Task<IEnumerable<ExtendedCore2Group>> ReadGroupsWithFilterAsync(string filter, int pageSize, CancellationToken ct);
        Task<ExtendedCore2Group> ReadGroupByIdAsync(string id, CancellationToken ct);
        Task<IEnumerable<ExtendedCore2Group>> ReadGroupsByNameAsync(string name, CancellationToken ct);
        /// <summary>
        /// Returns plain strings for the given user id, not group objects.
        /// </summary>
        Task<IEnumerable<string>> ReadUserMembershipAsync(string userId, CancellationToken ct);
        Task<IDictionary<string, Core2UserExtendedSchema>> BulkReadUsersByIdAsync(IEnumerable<string> ids, CancellationToken ct);
        Task<IDictionary<string, ExtendedCore2Group>> BulkReadGroupsByIdAsync(IEnumerable<string> ids, CancellationToken ct);
        Task<IDictionary<string, Core2UserExtendedSchema>> BulkReadUsersByNameAsync(IEnumerable<string> names, CancellationToken ct);
        Task<IDictionary<string, ExtendedCore2Group>> BulkReadGroupsByNameAsync(IEnumerable<string> names, CancellationToken ct);

        /// <summary>
        /// The contract does not say whether this must run before the read methods.
        /// </summary>
        void Initialize(ScimClientSettings settings);
    }
}
