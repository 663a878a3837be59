using Abp.Application.Features;

namespace UiPath.Orchestrator.Logs.Elasticsearch
{
    /// <summary>
    /// The dashboard integration's feature, which the dashboard manager checks: off unless a tenant's
    /// value turns it on (the space provisioning stores "True" once the tenant's space is made).
    /// </summary>
    public class KibanaFeatureProvider : FeatureProvider
    {
        public override void SetFeatures(IFeatureDefinitionContext context) =>
            context.Create("Features.KibanaIntegration.Enabled", "false");
    }
}
