namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses
{
    /// <summary>
    /// A dataset of the reporting server. Nothing here reads its fields.
    /// </summary>
    public class GetDatasetsResponse
    {
    }
}
