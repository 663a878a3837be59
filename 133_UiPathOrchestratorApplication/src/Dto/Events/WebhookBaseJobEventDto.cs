/*
 * Base for webhook job events. The constructor copies the tenant and organization unit from the
 * state change and wraps the change as the event's job, whose release id becomes the event source.
 */
using System;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Application.Dto.Events.Wrappers;
using UiPath.Orchestrator.Core.Model.Jobs;
using UiPath.Orchestrator.DataContracts.Interfaces.Ledger;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    public abstract class WebhookBaseJobEventDto : WebhookEventDto, ILedgerIgnoreLargeData
    {
        public WebhookBaseJobEventDto(IJobStateChangeData stateChangeData)
        {
            // A state change without a job id cannot describe a job, so construction fails before
            // any property is set.
            if (!stateChangeData.JobId.HasValue)
            {
                throw new ArgumentException("JobHeartbeatData does not contain a job", nameof(stateChangeData));
            }

            TenantId = stateChangeData.TenantId;
            OrganizationUnitId = stateChangeData.OrganizationUnitId;

            Job = new SimpleJobEventDto(stateChangeData);
        }

        public SimpleJobEventDto Job { get; set; }

        public override long? EventSourceId => Job?.Release?.Id;

        /// <summary>
        /// Forwards the flag to the wrapped job; nothing happens when Job is null.
        /// </summary>
        public void IgnoreLargeData(bool ignoreLargeData)
        {
            Job?.IgnoreLargeData(ignoreLargeData);
        }
    }
}
