using System;
using System.Collections.Generic;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using UiPath.Orchestrator.Core.Model.Robot;

namespace UiPath.Orchestrator.Core.Model
{
    /// <summary>
    /// A trigger that starts a process on a schedule.
    /// </summary>
    public class UiProcessSchedule : FullAuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public bool Enabled { get; set; }

        public string Name { get; set; }

        public int TenantId { get; set; }

        public long OrganizationUnitId { get; set; }

        public long ReleaseId { get; set; }

        public virtual UiRelease Release { get; set; }

        public virtual ICollection<UiRobot> ExecutorRobots { get; set; }

        /// <summary>
        /// Set for a queue schedule: the queue whose items start the process.
        /// </summary>
        public long? QueueDefinitionId { get; set; }

        /// <summary>
        /// The schedule's end date, in its own time zone.
        /// </summary>
        public DateTime? StopProcessDate { get; set; }

        public string TimeZoneId { get; set; }

        /// <summary>
        /// The key of the schedule's job in the scheduler.
        /// </summary>
        public string ExternalJobKey { get; set; }

        public string StartProcessCron { get; set; }

        /// <summary>
        /// The robots to start on: -1 all, 0 the executor robots, a positive number that many robots
        /// (see <see cref="Scheduling.StartProcessArgs.GetStartStrategy"/>).
        /// </summary>
        public int StartStrategy { get; set; }

        public DataContracts.StopStrategy? StopStrategy { get; set; }

        public Guid? ExternalJobKeyScheduler { get; set; }

        public long? CalendarId { get; set; }

        public string InputArguments { get; set; }
    }
}
