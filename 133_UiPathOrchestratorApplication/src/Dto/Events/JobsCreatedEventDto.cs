using System.Collections.Generic;
using System.Linq;
using UiPath.Orchestrator.Application.Dto.Events.Wrappers;
using UiPath.Orchestrator.Application.Dto.Jobs;
using UiPath.Orchestrator.Application.Webhooks;
using UiPath.Orchestrator.Core.Scheduling;
using UiPath.Orchestrator.DataContracts.Interfaces.Ledger;
using UiPath.Orchestrator.Webhooks.Configuration;
using UiPath.Orchestrator.Webhooks.Dto;

namespace UiPath.Orchestrator.Application.Dto.Events
{
    /// <summary>
    /// Jobs were created by a start request (StartInfo) or by a managed operation such as a
    /// schedule (no StartInfo).
    /// </summary>
    [WebhookEvent(WebhookEvents.JobsCreated)]
    public class JobsCreatedEventDto : WebhookEventDto, ILedgerIgnoreLargeData
    {
        public JobsCreatedEventDto(IEnumerable<JobDto> jobs, StartProcessArgs args)
        {
            Jobs = jobs.Select(x => new WebhookJobDto(x)).ToList();
            StartInfo = args == null ? null : new WebhookStartProcessDto(args);
        }

        public IReadOnlyList<WebhookJobDto> Jobs { get; }

        public WebhookStartProcessDto StartInfo { get; }

        public override long? EventSourceId => Jobs.FirstOrDefault()?.Release?.Id;

        public void IgnoreLargeData(bool ignoreLargeData)
        {
            foreach (var job in Jobs)
            {
                job.IgnoreLargeData(ignoreLargeData);
            }
        }
    }
}
