namespace UiPath.Orchestrator.Monitoring.Realtime.Configuration
{
    /// <summary>
    /// Realtime monitoring settings object, registered in the container and reached through
    /// Configuration.Modules.RealtimeMonitoring().
    /// </summary>
    public class RealtimeMonitoringConfig
    {
    }
}
