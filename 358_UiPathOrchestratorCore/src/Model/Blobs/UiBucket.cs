using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Blobs;

/// <summary>
/// A storage bucket of a folder.
/// </summary>
public class UiBucket : FullAuditedEntity<long>, Abp.Domain.Entities.IMustHaveTenant
{
    public int TenantId { get; set; }

    public Guid Identifier { get; set; }

    public string Name { get; set; }

    public long? CredentialStoreId { get; set; }
}
