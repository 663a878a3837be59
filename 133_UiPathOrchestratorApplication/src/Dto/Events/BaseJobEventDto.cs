using UiPath.Orchestrator.Core.Model.Heartbeat;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    /// <summary>
    /// A job event raised from a robot's heartbeat.
    /// </summary>
    public abstract class BaseJobEventDto : WebhookBaseJobEventDto
    {
        protected BaseJobEventDto(JobHeartbeatData heartbeat) : base(heartbeat)
        {
        }
    }
}
