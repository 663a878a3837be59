/*
 * Builds the OpenTelemetry exporter for activities from a telemetry exporter configuration, either
 * the robot's default or one that is passed in. Application Insights settings become exporter
 * options, while the test type yields an in-memory exporter.
 */
using OpenTelemetry;
using System.Diagnostics;
using UiPath.OpenTelemetry.ApplicationInsights;
using UiPath.Robot.Core.TestHelpers;
using UiPath.Shared;

namespace UiPath.Robot.Core.Telemetry;

public static class TelemetryExporters
{
    public static BaseExporter<Activity> CreateDefaultExporter()
    {
        return CreateExporterFromConfiguration(RobotTelemetryConfiguration.AllExporters.DefaultExporter);
    }

    public static BaseExporter<Activity> CreateExporterFromConfiguration(ExporterConfiguration exporter)
    {
        switch (exporter.Properties.Type)
        {
            case ExporterType.ApplicationInsights:
                // The as-cast yields null for mismatched properties, so the null-conditional reads
                // leave the connection string null rather than throwing.
                var properties = exporter.Properties as ApplicationInsightsExporterProperties;
                var aiOptions = new ApplicationInsightsExporterOptions();
                aiOptions.ConnectionString = UiPathTelemetry.IsDebugTelemetryEnabled
                    ? properties?.DevConnectionString // use dev instance if debug flag is enabled
                    : properties?.ConnectionString;
                // While tests run, the items go to the telemetry file instead.
                FileTelemetryProcessor.WithTestProcessorIfTests(aiOptions);

                return ApplicationInsightsExporter.Create(aiOptions);
            case ExporterType.TestExporter:
                return new TestExporter();
        }

        // Any other exporter type falls through to null, so callers get no exporter.
        return default;
    }
}
