/*
 * Declares the persistence contract for package definition records: add, update, delete, lookups,
 * version listing, latest-version resolution, search, raw queries and a count. Add and update
 * report success as a bool, delete returns a definition, and update takes an Action that is given
 * the record to modify, so callers need not fetch and save it themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.NuGet3.Protocol;
using UiPath.Orchestrator.Packages.Storage;

namespace UiPath.Orchestrator.NuGet3.Server.Stores
{
    public interface IPackageDefinitionStore
    {
        Task<bool> TryAddAsync(UiPackageDefinition package, CancellationToken token = default);

        /// <summary>
        /// Update and delete are keyed by normalizedVersion, while the lookups below take a plain
        /// version string.
        /// </summary>
        Task<bool> TryUpdateAsync(string id, string normalizedVersion, Action<UiPackageDefinition> modify, CancellationToken token = default);

        Task<UiPackageDefinition> TryDeleteAsync(string id, string normalizedVersion, CancellationToken token = default);

        Task<bool> ExistsAsync(string id, string version, bool includeUnlisted, CancellationToken token = default);

        Task<UiPackageDefinition> FindAsync(string id, string version, CancellationToken token = default);

        /// <summary>
        /// Overload returning the matching definitions for an id together with a total count, as
        /// one tuple.
        /// </summary>
        Task<(IReadOnlyList<UiPackageDefinition> Data, int TotalCount)> FindAsync(string id, PackageVersionsFilter filter, CancellationToken token = default);
        Task<IReadOnlyList<string>> GetVersionsAsync(string id, CancellationToken token = default);

        Task<string> GetLatestVersionAsync(string id, bool includePrerelease, bool includeUnlisted, CancellationToken token = default);

        /// <summary>
        /// Batch form for several ids, yielding normalized id and version pairs.
        /// </summary>
        Task<IReadOnlyList<(string NormalizedId, string Version)>> GetLatestVersionsAsync(IReadOnlyCollection<string> ids, bool includePrerelease, bool includeUnlisted, CancellationToken token = default);

        Task<PackageSearchResult> SearchAsync(SearchOptions options, bool includeAllVersions, CancellationToken token = default);

        /// <summary>
        /// Same shapes as ISupportsRawQuery but typed to UiPackageDefinition.
        /// </summary>
        IQueryable<UiPackageDefinition> GetRawQuery(bool includePrerelease);

        IQueryable<UiPackageDefinition> GetRawQuery(string packageId);

        Task<int> CountAsync(CancellationToken token = default);
    }
}
