namespace UiPath.Orchestrator.Application.Dto.Assets
{
    /// <summary>
    /// An asset's value for one robot, as the assets endpoints take it in; no file names its fields.
    /// </summary>
    public class RobotAssetDto
    {
    }
}
