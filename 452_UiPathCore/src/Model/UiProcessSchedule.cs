/*
 * Schedule entity in ProcessSchedules that starts a release by a cron expression, with cron
 * details, a start strategy, executor robots, an optional stop expression and StopStrategy, and an
 * external job key.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using UiPath.Core.Enums;

namespace UiPath.Core.Model
{
    [Table("ProcessSchedules")]
    public class UiProcessSchedule : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public const int START_ALL_ROBOTS = -1;
        public const int START_SPECIFIC_ROBOTS = 0;

        public bool Enabled { get; set; }

        [MaxLength(128)]
        public string Name { get; set; }

        public long OrganizationUnitId { get; set; }

        public int TenantId { get; set; }

        [ForeignKey("Release")]
        public long ReleaseId { get; set; }
        public virtual UiRelease Release { get; set; }

        /// <summary>
        /// Both cron fields are required; details may hold up to 4096 characters against 128 for
        /// the expression.
        /// </summary>
        [Required]
        [MaxLength(128)]
        public string StartProcessCron { get; set; }

        /// <summary>
        /// A plain int, so any value is stored; nothing here ties it to the START_ constants above.
        /// </summary>
        public int StartStrategy { get; set; }

        public virtual ICollection<UiRobot> ExecutorRobots { get; set; }

        [Required]
        [MaxLength(4096)]
        public string StartProcessCronDetails { get; set; }

        [MaxLength(128)]
        public string StopProcessExpression { get; set; }

        /// <summary>
        /// Nullable, so a schedule can have no stop strategy at all.
        /// </summary>
        public StopStrategy? StopStrategy { get; set; }

        [MaxLength(128)]
        public string ExternalJobKey { get; set; }
    }
}
