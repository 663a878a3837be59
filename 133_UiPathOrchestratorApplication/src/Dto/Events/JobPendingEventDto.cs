/*
 * Job event built from a heartbeat; its Type is set to "job.pending" after the base constructor
 * runs.
 */
using UiPath.Orchestrator.Core.Model.Heartbeat;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    public class JobPendingEventDto : BaseJobEventDto
    {
        public JobPendingEventDto(JobHeartbeatData heartbeat) : base(heartbeat)
        {
            Type = "job.pending";
        }
    }
}
