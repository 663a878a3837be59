namespace UiPath.Orchestrator.Analytics.Core.Model
{
    /// <summary>
    /// A setting of the Insights database; its value is kept as text.
    /// </summary>
    public class UiAnalyticsSetting
    {
        public string Value { get; set; }
    }
}
