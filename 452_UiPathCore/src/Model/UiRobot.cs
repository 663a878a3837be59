/*
 * Robot entity in the Robots table identified by a required Key and LicenseKey, with name, machine
 * name, user name, RobotType and description, scoped by tenant and organization unit and linked to
 * environments.
 */
using Abp.Domain.Entities.Auditing;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Core.Enums;
using System.Collections.Generic;
using Abp.Domain.Entities;
using Abp.Organizations;

namespace UiPath.Core.Model
{
    [Table("Robots")]
    public class UiRobot : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public long OrganizationUnitId { get; set; }

        public int TenantId { get; set; }

        [Required]
        [MaxLength(255)]
        public string Key { get; set; }

        [Required]
        [MaxLength(255)]
        public string LicenseKey { get; set; }

        [MaxLength(255)]
        public string Name { get; set; }

        /// <summary>
        /// These Column names equal the property names, so they leave the mapping unchanged.
        /// </summary>
        [MaxLength(255)]
        [Column("MachineName")]
        public string MachineName { get; set; }

        [MaxLength(100)]
        [Column("UserName")]
        public string UserName { get; set; }

        public RobotType Type { get; set; }

        /// <summary>
        /// Stored under the column RobotDescription instead of the property name.
        /// </summary>
        [MaxLength(500)]
        [Column("RobotDescription")]
        public string Description { get; set; }

        public virtual ICollection<UiEnvironment> Environments { get; set; }
    }
}
