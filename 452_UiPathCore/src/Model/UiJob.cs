/*
 * Job entity in the Jobs table for one run: its Guid Key, start and end times, JobState, the robot
 * and release involved, its JobSource, a batch execution key and info text.
 */
using Abp.Domain.Entities.Auditing;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Organizations;
using UiPath.Core.Enums;

namespace UiPath.Core.Model
{
    [Table("Jobs")]
    public class UiJob : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public int TenantId { get; set; }
        
        public long OrganizationUnitId { get; set; }

        [Required]
        public Guid Key { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public JobState State { get; set; }

        /// <summary>
        /// The ForeignKey attribute on the scalar names the navigation below it; both ids are
        /// nullable, so a job can exist without a robot or a release.
        /// </summary>
        [ForeignKey("Robot")]
        public long? RobotId { get; set; }
        public virtual UiRobot Robot { get; set; }

        [ForeignKey("Release")]
        public long? ReleaseId { get; set; }
        public virtual UiRelease Release { get; set; }

        public JobSource Source { get; set; }

        public Guid BatchExecutionKey { get; set; }

        public string Info { get; set; }
    }
}
