/*
 * Entity mapped to the CredentialStoreHosts table, tenant-bound and fully audited, holding a store
 * host's name, URL and secret.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using UiPath.Orchestrator.Core.Model.MultiTenancy;

namespace UiPath.Orchestrator.Core.Model.CredentialStore;

[Table("CredentialStoreHosts")]
public class UiCredentialStoreHost : FullAuditedEntity<long>, IMustHaveTenant
{
    [ForeignKey(nameof(Tenant))]
    public int TenantId { get; set; }

    [Required]
    [MaxLength(50)]
    public string Name { get; set; }
    
    [Required]
    [Url]
    public string Url { get; set; }
    
    /// <summary>
    /// The client factory decodes Secret from Base64 into the token signing key, so it must hold
    /// valid Base64.
    /// </summary>
    [Required]
    [MaxLength(102400)]
    public string Secret { get; set; }

    public virtual UiTenant? Tenant { get; set; }
}
