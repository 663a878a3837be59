/*
 * Stores a robot's login in RobotCredentials, scoped to a tenant and an organization unit;
 * RobotTargetDetails is a plain holder for a license key, a machine name and a tenant.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;

namespace UiPath.Core.Model
{
    [Table("RobotCredentials")]
    public class UiRobotCredential : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        /// <summary>
        /// The primary key is also the foreign key to Robot, stored in column RobotId, so each
        /// robot has at most one credential row and it shares the robot's id.
        /// </summary>
        [Key, ForeignKey("Robot"), Column("RobotId")]
        public override long Id { get; set; }

        [MaxLength(100)] 
        [Column("UserName")] 
        public string UserName { get; set; }

        [MaxLength(192)] 
        public string Password { get; set; }
        
        public int TenantId { get; set; }

        public long OrganizationUnitId { get; set; }
        public virtual UiRobot Robot { get; set; }
    }

    public class RobotTargetDetails
    {
        public string LicenseKey { get; set; }

        public string MachineName { get; set; }

        public int? TenantId { get; set; }
    }

}
