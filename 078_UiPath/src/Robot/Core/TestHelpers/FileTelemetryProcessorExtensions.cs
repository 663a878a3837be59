/*
 * When the running-tests flag is set, prepares the telemetry file under a cross-process mutex and
 * routes exporter items through FileTelemetryProcessor.Process; otherwise the options are returned
 * unchanged.
 */
using UiPath.OpenTelemetry.ApplicationInsights;
using UiPath.Robot.Core.Utilities;

namespace UiPath.Robot.Core.TestHelpers;

public static class FileTelemetryProcessorExtensions
{
    public static ApplicationInsightsExporterOptions WithTestProcessorIfTests(this ApplicationInsightsExporterOptions options)
    {
        if (FeatureFlags.Instance.UiPathRobotRunningTests)
        {
            using (SystemOperations.AcquireLock(FileTelemetryProcessor.Mutex))
            {
                SystemOperations.CreateFileForEveryone(FileTelemetryProcessor.FilePath);
                options.CustomProcessor = FileTelemetryProcessor.Process;
            }
        }

        return options;
    }
}
