/*
 * Carries one robot heartbeat: the tenant, organization unit, session, robot identity and robot
 * state, plus details of the job it reports on. The job fields are nullable, so a heartbeat
 * without a job leaves them empty.
 */
using Abp.Timing;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Heartbeat
{
    public class HeartbeatData
    {
        public int TenantId { get; set; }

        public long OrganizationUnitId { get; set; }

        public long SessionId { get; set; }

        public long RobotId { get; set; }
        public string RobotName { get; set; }
        public RobotState RobotState { get; set; }

        public long? JobId { get; set; }
        public Guid? JobKey { get; set; }
        public DateTime? JobStartTime { get; set; }
        public DateTime? JobEndTime { get; set; }
        public string JobInfo { get; set; }
        public JobState? JobState { get; set; }

        public string ProcessKey { get; set; }

        /// <summary>
        /// Passes each job time that is present through the ABP Clock, so stored times follow the
        /// configured clock kind. Null times are left as they are.
        /// </summary>
        public void Normalize()
        {
            if (JobStartTime.HasValue)
            {
                JobStartTime = Clock.Normalize(JobStartTime.Value);
            }
            if (JobEndTime.HasValue)
            {
                JobEndTime = Clock.Normalize(JobEndTime.Value);
            }
        }
    }
}
