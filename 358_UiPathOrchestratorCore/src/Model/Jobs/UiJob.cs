using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.Model.Jobs
{
    /// <summary>
    /// One run of a process.
    /// </summary>
    public class UiJob : FullAuditedEntity<long>, IMustHaveTenant
    {
        public int TenantId { get; set; }

        /// <summary>
        /// The machine the job runs on.
        /// </summary>
        public long? MachineId { get; set; }

        public JobState State { get; set; }

        public long? OrganizationUnitId { get; set; }

        public long? ReleaseId { get; set; }

        public virtual UiRelease Release { get; set; }

        public long? RobotId { get; set; }

        public virtual Robot.UiRobot Robot { get; set; }

        /// <summary>
        /// The schedule that started the job, if one did.
        /// </summary>
        public long? StartingScheduleId { get; set; }

        public StopStrategy? StopStrategy { get; set; }
    }
}
