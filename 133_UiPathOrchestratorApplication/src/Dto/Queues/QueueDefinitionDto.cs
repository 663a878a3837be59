using Abp.Application.Services.Dto;

namespace UiPath.Orchestrator.Application.Dto.Queues
{
    /// <summary>
    /// A queue and its processing rules.
    /// </summary>
    public class QueueDefinitionDto : EntityDto<long>
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public int MaxNumberOfRetries { get; set; }
        public bool AcceptAutomaticallyRetry { get; set; }
        public bool EnforceUniqueReference { get; set; }
        public int SlaInMinutes { get; set; }
        public int RiskSlaInMinutes { get; set; }
    }
}
