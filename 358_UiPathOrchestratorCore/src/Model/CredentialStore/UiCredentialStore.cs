using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.CredentialStore;

/// <summary>
/// A credential store of a tenant; Type names the secure store plug-in that keeps its secrets.
/// </summary>
public class UiCredentialStore : FullAuditedEntity<long>
{
    public string Type { get; set; }

    /// <summary>
    /// The hosted credential store (proxy) that serves this store; null for a store of the server's own.
    /// </summary>
    public long? HostId { get; set; }
}
