/*
 * Repository for package metadata that also takes part in folder deletion through
 * IDeleteFromFolder; it adds a check for entry-point unique ids reused within a feed and
 * soft-deletes by feed id.
 */
using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.Packages.Metadata;

namespace UiPath.Orchestrator.Core.Interfaces.Repositories
{
    public interface IPackageMetadataRepository : IUiPathRepository<UiPackageMetadata>, IDeleteFromFolder
    {
        Task<string> AnyPackageWithSameUniqueIdsAsync(Guid feedId, string packageIdentifier, System.Collections.Generic.IEnumerable<Guid> entryPointUniqueIds);
        Task SoftDeleteByFeedIdAsync(Guid feedId);
    }
}
