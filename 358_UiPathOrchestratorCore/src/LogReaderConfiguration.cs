using NLog.Targets;

namespace UiPath.Orchestrator.Core
{
    /// <summary>
    /// Which logging target the server reads robot logs back from (the host registers it at start
    /// from its logging configuration); the log-store modules look at its kind to decide whether
    /// they serve the reads.
    /// </summary>
    public class LogReaderConfiguration
    {
        public Target ReadTarget { get; set; }
    }
}
