/*
 * Tenant-scoped license row; IMustHaveTenant lets ABP filter queries to the current tenant, a
 * filter that LicenseManager lifts to detect reuse across tenants.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Core.Model
{
    [Table("Licenses")]
    public class UiLicense : FullAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        [Required]
        public string EncryptedLicenseInfo { get; set; }
    }
}
