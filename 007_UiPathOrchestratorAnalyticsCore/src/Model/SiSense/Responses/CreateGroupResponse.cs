namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses
{
    /// <summary>
    /// A group that the reporting server created. Nothing here reads its fields.
    /// </summary>
    public class CreateGroupResponse
    {
    }
}
