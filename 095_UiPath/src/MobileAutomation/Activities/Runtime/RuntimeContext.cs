using UiPath.MobileAutomation.Telemetry;

namespace UiPath.MobileAutomation.Activities.Runtime
{
    /// <summary>
    /// What a step reads from the workflow before it runs: its delays and timeout in milliseconds, the
    /// device session of the enclosing connection, and the studio's run options.
    /// </summary>
    public interface IRuntimeContext
    {
        int DelayBefore { get; }

        int DelayAfter { get; }

        int Timeout { get; }

        IDeviceService DeviceService { get; }

        bool IsHighlightEnabled { get; }

        bool IsDebugMode { get; }

        ITelemetryService TelemetryService { get; }
    }

    public class RuntimeContext : IRuntimeContext
    {
        public int DelayBefore { get; set; }

        public int DelayAfter { get; set; }

        public int Timeout { get; set; }

        public IDeviceService DeviceService { get; set; }

        public bool IsHighlightEnabled { get; set; }

        public bool IsDebugMode { get; set; }

        public ITelemetryService TelemetryService { get; set; }
    }
}
