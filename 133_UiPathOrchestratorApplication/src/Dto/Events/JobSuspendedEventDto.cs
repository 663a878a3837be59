using UiPath.Orchestrator.Application.Webhooks;
using UiPath.Orchestrator.Core.Model.Heartbeat;
using UiPath.Orchestrator.Webhooks.Configuration;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    /// <summary>
    /// A long running job was suspended (offered only with long running enabled).
    /// </summary>
    [WebhookEvent(WebhookEvents.JobSuspended)]
    public class JobSuspendedEventDto : BaseJobEventDto
    {
        public JobSuspendedEventDto(JobHeartbeatData heartbeat) : base(heartbeat)
        {
        }
    }
}
