/*
 * Builds the robot.status webhook payload from one or more session updates, copying tenant and
 * organization unit onto the envelope and wrapping each update as a WebhookSessionDto in Sessions.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Core.Events;
using UiPath.Orchestrator.Application.Dto.Events.Wrappers;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    [WebhookEvent("robot.status")]
    public class SessionEventDto : WebhookEventDto
    {
        public SessionEventDto(SessionUpdatedEventData eventData)
        {
            TenantId = eventData.TenantId;
            OrganizationUnitId = eventData.OrganizationUnitId;
            Sessions = new[] { new WebhookSessionDto(eventData) };
        }

        public SessionEventDto(int tenantId, long? organizationUnitId, IEnumerable<SessionUpdatedEventData> events)
        {
            TenantId = tenantId;
            OrganizationUnitId = organizationUnitId;
            // Select is deferred, so the wrappers are created each time Sessions is enumerated.
            Sessions = events.Select(x => new WebhookSessionDto(x));
        }

        public IEnumerable<WebhookSessionDto> Sessions { get; internal set; }
    }
}
