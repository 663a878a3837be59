using System;
using Abp.Application.Services.Dto;

namespace UiPath.Orchestrator.Application.Dto.Queues
{
    /// <summary>
    /// A queue definition and its processing rules, as the application services hand it out and
    /// take it in.
    /// </summary>
    public class QueueDefinitionDto : EntityDto<long>
    {
        public Guid Key { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public int MaxNumberOfRetries { get; set; }

        public bool AcceptAutomaticallyRetry { get; set; }

        public bool EnforceUniqueReference { get; set; }

        public bool Encrypted { get; set; }

        public string SpecificDataJsonSchema { get; set; }

        public string OutputDataJsonSchema { get; set; }

        public string AnalyticsDataJsonSchema { get; set; }

        public int SlaInMinutes { get; set; }

        public int RiskSlaInMinutes { get; set; }
    }
}
