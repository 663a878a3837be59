using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Packages.Metadata
{
    /// <summary>
    /// The stored metadata of a package version of a feed.
    /// </summary>
    public class UiPackageMetadata : FullAuditedEntity<long>
    {
    }
}
