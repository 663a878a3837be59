namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses
{
    /// <summary>
    /// A table of a dataset. Nothing here reads its fields.
    /// </summary>
    public class GetTablesForDatasetResponse
    {
    }
}
