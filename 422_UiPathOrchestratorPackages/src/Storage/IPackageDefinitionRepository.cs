using System;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Repositories;

namespace UiPath.Orchestrator.Packages.Storage
{
    public interface IPackageDefinitionRepository : IRepository<UiPackageDefinition, long>
    {
        /// <summary>
        /// Marks the version of a feed's package deleted and returns it as it is after the
        /// change; null when no such version is left undeleted.
        /// </summary>
        Task<UiPackageDefinition> SoftDeleteAsync(Guid feedId, string identifier, string version, CancellationToken token = default);

        /// <summary>
        /// Moves the four latest-version flags of the package's versions onto the versions that
        /// now hold them.
        /// </summary>
        /// <summary>
        /// Marks every package version of the feed deleted.
        /// </summary>
        Task SoftDeleteByFeedIdAsync(Guid feedId);

        Task UpdateLatestAsync(UiPackageDefinition package, CancellationToken token = default);
    }
}
