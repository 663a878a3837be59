/*
 * Environment entity in the Environments table with a name, a description and an EnvironmentType,
 * scoped by tenant and organization unit.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using System.Collections.Generic;
using UiPath.Core.Enums;
using Abp.Domain.Entities;

namespace UiPath.Core.Model
{
    [Table("Environments")]
    public class UiEnvironment : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public long OrganizationUnitId { get; set; }

        public int TenantId { get; set; }


        [MaxLength(100)]
        public string Name { get; set; }

        [MaxLength(500)]
        public string Description { get; set; }

        public EnvironmentType Type { get; set; }

        /// <summary>
        /// Virtual for lazy loading; UiRobot has a matching Environments collection, so the two
        /// sides form a many-to-many link.
        /// </summary>
        public virtual ICollection<UiRobot> Robots { get; set; }
    }
}
