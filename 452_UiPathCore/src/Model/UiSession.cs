/*
 * Session entity in Sessions recording the RobotState a robot reported at a ReportingTime,
 * optionally with the job it was running.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using UiPath.Core.Enums;

namespace UiPath.Core.Model
{
    [Table("Sessions")]
    public class UiSession : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public long OrganizationUnitId { get; set; }

        public int TenantId { get; set; }

        [Required]
        [Column("State")]
        public RobotState State { get; set; }

        /// <summary>
        /// The ForeignKey attribute names the Robot navigation; both robot and job ids are
        /// nullable, and the virtual navigations may be lazy-loaded by EF.
        /// </summary>
        [ForeignKey("Robot")]
        public long? RobotId { get; set; }

        public virtual UiRobot Robot { get; set; }

        [ForeignKey("Job")]
        public long? JobId { get; set; }

        public virtual UiJob Job { get; set; }

        [Required]
        public DateTime ReportingTime { get; set; }
    }
}
