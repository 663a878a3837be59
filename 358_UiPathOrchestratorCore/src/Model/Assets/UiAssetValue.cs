using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Assets;

/// <summary>
/// A value of an asset; a credential asset may keep its secret in a credential store.
/// </summary>
public class UiAssetValue : FullAuditedEntity<long>
{
    public long? CredentialStoreId { get; set; }
}
