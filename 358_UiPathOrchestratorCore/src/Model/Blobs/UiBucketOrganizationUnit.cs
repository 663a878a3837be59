using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Blobs;

/// <summary>
/// A bucket's membership in a folder.
/// </summary>
public class UiBucketOrganizationUnit : Entity<long>
{
    public long BucketId { get; set; }

    public long OrganizationUnitId { get; set; }
}
