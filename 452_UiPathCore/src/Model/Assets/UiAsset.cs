/*
 * Entity mapped to the Assets table with a long key and full auditing, owned by one tenant and one
 * organization unit.
 */
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Core.Model.Assets
{
    [Table("Assets")]
    public class UiAsset : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public const string WINDOWS_CREDENTIAL_NAME = "RobotCredential";

        /// <summary>
        /// Name is required and limited to 256 characters.
        /// </summary>
        [Required]
        [MaxLength(256)]
        public string Name { get; set; }

        public int TenantId { get; set; }

        public bool CanBeDeleted { get; set; }

        /// <summary>
        /// ValueScope is required on every asset.
        /// </summary>
        [Required]
        public AssetValueScope ValueScope { get; set; }

        public AssetValueType ValueType { get; set; }

        /// <summary>
        /// Navigation to the UiAssetValue rows of this asset.
        /// </summary>
        public ICollection<UiAssetValue> AssetValues { get; set; }

        public long OrganizationUnitId { get; set; }
    }
}
