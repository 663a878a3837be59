namespace UiPath.Orchestrator.Core.FeatureFlags
{
    /// <summary>
    /// Answers whether a feature is on for the whole application, whatever the tenant.
    /// </summary>
    public interface IApplicationFeatureChecker
    {
        bool IsEnabled(string featureName);
    }
}
