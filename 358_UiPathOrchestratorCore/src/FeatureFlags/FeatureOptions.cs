namespace UiPath.Orchestrator.Core.FeatureFlags
{
    /// <summary>
    /// Feature switches read from the host's configuration and handed out as
    /// <c>IOptions&lt;FeatureOptions&gt;</c>; a switch not configured is off.
    /// </summary>
    public class FeatureOptions
    {
        /// <summary>
        /// Webhook events go to the events ledger instead of the in-process event buffer.
        /// </summary>
        public bool WebhookLedgerIntegrationEnabled { get; set; }

        /// <summary>
        /// The automation ops module registers its governance client and governance change handler.
        /// </summary>
        public bool AutomationOpsGovernanceModuleEnabled { get; set; }

        /// <summary>
        /// The automation ops module registers its pipelines client.
        /// </summary>
        public bool AutomationOpsPipelinesModuleEnabled { get; set; }

        public bool TasksModuleEnabled { get; set; }

        public bool LongRunningEnabled { get; set; }
    }
}
