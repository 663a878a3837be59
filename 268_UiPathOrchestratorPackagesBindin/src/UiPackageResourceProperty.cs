/*
 * Stores one named default value of a package resource as a tenant-scoped, creation-audited row in
 * PackageResourceProperties, linked to its owning resource by PackageResourceId. Name and
 * DefaultValue are required and capped at 2000 characters, and IsExpression flags whether the
 * default is an expression.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Packages.Bindings
{
    [Table("PackageResourceProperties")]
    public class UiPackageResourceProperty : CreationAuditedEntity<long>, Abp.Domain.Entities.IMustHaveTenant
    {
        private const int MaxNameLength = 2000;
        private const int MaxValueLength = 2000;
        [MaxLength(MaxNameLength)]
        [Required]
        public string Name { get; set; }

        [MaxLength(MaxValueLength)]
        [Required]
        public string DefaultValue { get; set; }

        public bool IsExpression { get; set; }

        [ForeignKey(nameof(PackageResourceId))]
        public virtual UiPackageResource PackageResource { get; set; }
        public long PackageResourceId { get; set; }

        public int TenantId { get; set; }
    }
}
