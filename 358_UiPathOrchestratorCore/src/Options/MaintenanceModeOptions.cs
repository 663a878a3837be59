namespace UiPath.Orchestrator.Core.Options
{
    /// <summary>
    /// Whether the maintenance mode is on (the "MaintenanceMode.Enabled" setting, on by default);
    /// the host sets it.
    /// </summary>
    public class MaintenanceModeOptions
    {
        public bool Enabled { get; set; } = true;
    }
}
