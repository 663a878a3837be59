namespace UiPath.Shared;

public enum ExporterType
{
    ApplicationInsights,
    TestExporter,
}

public class ExporterProperties
{
    public ExporterType Type { get; set; }
}

public class ApplicationInsightsExporterProperties : ExporterProperties
{
    public ApplicationInsightsExporterProperties() => Type = ExporterType.ApplicationInsights;

    public string ConnectionString { get; set; }
    public string DevConnectionString { get; set; }
}

public class ExporterConfiguration
{
    public ExporterProperties Properties { get; set; }
}

public class ExportersConfiguration
{
    public ExporterConfiguration DefaultExporter { get; set; }
}

/// <summary>
/// Where the robot's telemetry goes. The default exporter is Application Insights; its connection
/// strings are not in the sources, so without them it sends nothing (tests still get the items
/// through the file processor).
/// </summary>
public static class RobotTelemetryConfiguration
{
    public static ExportersConfiguration AllExporters { get; } = new()
    {
        DefaultExporter = new ExporterConfiguration { Properties = new ApplicationInsightsExporterProperties() }
    };
}
