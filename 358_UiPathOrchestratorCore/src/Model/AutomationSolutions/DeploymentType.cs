namespace UiPath.Orchestrator.Core.Model.AutomationSolutions
{
    /// <summary>
    /// What a recorded solution deployment does.
    /// </summary>
    public enum DeploymentType
    {
        Installation = 0,
        Uninstallation = 1,
    }
}
