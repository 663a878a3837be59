/*
 * Carries a schedule-failed webhook event: the constructor wraps the schedule and its start
 * arguments in a webhook schedule DTO and stores the reason text. The event's source id comes from
 * that wrapped schedule.
 */
using UiPath.Orchestrator.Application.Dto.Events.Wrappers;
using UiPath.Orchestrator.Application.Webhooks;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    /// <summary>
    /// A schedule could not start its jobs, and why.
    /// </summary>
    [WebhookEvent(WebhookEvents.ScheduleFailed)]
    public class ProcessScheduleFailedEventDto : WebhookEventDto
    {
        public ProcessScheduleFailedEventDto(UiProcessSchedule schedule, string reason, StartProcessArgs startProcessArgs)
        {
            ProcessSchedule = new WebhookProcessScheduleDto(schedule, startProcessArgs);
            Reason = reason;
        }

        public WebhookProcessScheduleDto ProcessSchedule { get; }

        public string Reason { get; }

        /// <summary>
        /// Computed from the wrapped DTO on each read rather than stored separately.
        /// </summary>
        public override long? EventSourceId => ProcessSchedule.Id;
    }
}
