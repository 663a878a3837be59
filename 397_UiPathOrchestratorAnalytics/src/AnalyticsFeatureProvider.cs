namespace UiPath.Orchestrator.Analytics
{
    using Abp.Application.Features;

    /// <summary>
    /// The analytics portal's feature, which its controllers require: off unless a tenant's value
    /// turns it on (the table provisioning reads the tenants whose value is "True").
    /// </summary>
    public class AnalyticsFeatureProvider : FeatureProvider
    {
        public override void SetFeatures(IFeatureDefinitionContext context) =>
            context.Create("Insights.Enabled", "false");
    }
}
