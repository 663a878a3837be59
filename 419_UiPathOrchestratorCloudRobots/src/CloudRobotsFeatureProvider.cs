using Abp.Application.Features;

namespace UiPath.Orchestrator.CloudRobots
{
    /// <summary>
    /// The cloud robots' feature, which the hypervisor's controller requires: off unless a tenant's
    /// value turns it on.
    /// </summary>
    public class CloudRobotsFeatureProvider : FeatureProvider
    {
        public override void SetFeatures(IFeatureDefinitionContext context) =>
            context.Create("Features.CloudRobots.Enabled", "false");
    }
}
