/*
 * During automated test runs, writes each Application Insights request, dependency and event item
 * as one JSON line to a shared telemetry file. WithTestProcessorIfTests installs Process as the
 * exporter's custom processor only when tests are running. Process flattens an item with Enrich
 * and writes it through a dedicated NLog factory, which is built lazily on the first write.
 * Process is a mutable static field, so it can be swapped for another handler.
 */
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.DataContracts;
using Newtonsoft.Json;
using UiPath.OpenTelemetry.ApplicationInsights;
using UiPath.Robot.Core.Utilities;

namespace UiPath.Robot.Core.TestHelpers;

/// <summary>
/// Helper class useful for debugging telemetry sent when running automatic tests.
/// Saves all telemetry to a file.
/// By setting custom future message handlers, tests can intercept and inspect certain messages.
/// </summary>
internal static class FileTelemetryProcessor
{
    private static readonly string DirPath = Path.Combine(Constants.TestFilesRootDirectory, "Telemetry");

    internal static readonly string FilePath = Path.Combine(DirPath, "telemetry.ndjson");

    /// <summary>
    /// Held by the processes of the machine while one of them creates the telemetry file.
    /// </summary>
    internal static readonly Mutex Mutex = SystemOperations.CreateMutexForEveryone(@"Global\RobotTestTelemetryFile", out _);

    /// <summary>
    /// A separate LogFactory keeps this output apart from the application's own NLog setup. The
    /// ${message} layout makes each line exactly the JSON text, and the concurrent-write settings
    /// let several processes append to one file.
    /// </summary>
    private static readonly Lazy<NLog.Logger> TelemetryLog = new(() =>
    {
        var logFactory = new NLog.LogFactory();
        var config = new NLog.Config.LoggingConfiguration(logFactory);

        var fileTarget = new NLog.Targets.FileTarget("TelemetryFile")
        {
            FileName = FilePath,
            FileNameKind = NLog.Targets.FilePathKind.Absolute,
            CleanupFileName = false,
            Layout = "${message}",
            Encoding = Encoding.UTF8,

            KeepFileOpen = true,
            ConcurrentWrites = true,
            ForceMutexConcurrentWrites = true,
            CreateDirs = true,
        };

        config.AddTarget(fileTarget);
        // Only Info entries from this logger name reach the file, which matches the Info call in
        // Process.
        config.AddRuleForOneLevel(NLog.LogLevel.Info, fileTarget, TelemetryLoggerName);
        config.FixNLogOnServiceMode();

        logFactory.Configuration = config;
        return logFactory.GetLogger(TelemetryLoggerName);
    });

    private const string TelemetryLoggerName = "TelemetryLogger";

    public static Action<ITelemetry> Process = item =>
    {
        var enriched = Enrich(item);
        if (enriched is null)
            return;

        // Serializing the dictionary gives a flat object, for example
        // {"Key":"Value","Enriched_Type":"Event","Enriched_EventName":"Start",...}.
        var serializedTelemetry = JsonConvert.SerializeObject(enriched);
        TelemetryLog.Value.Info(serializedTelemetry);
    };

    internal static IReadOnlyDictionary<string, string>? Enrich(ITelemetry item)
    {
        (string type, string name, IDictionary<string, string> properties, bool? success) = item switch
        {
            RequestTelemetry request => ("Request", request.Name, request.Properties, request.Success),
            DependencyTelemetry dependency => ("Dependency", dependency.Name, dependency.Properties, dependency.Success),
            EventTelemetry evt => ("Event", evt.Name, evt.Properties, null),
            _ => (null, null, null!, null)
        };

        // Any other kind of telemetry, such as traces or metrics, gets a null type here and is
        // dropped.
        if (type is null)
            return null;

        // Merge custom properties into the event -> This does not overwrite existing properties
        var enriched = new Dictionary<string, string>(properties);
        // TryAdd keeps existing keys. If the item already has a property named "Enriched_Type",
        // its value stays and the computed type is not written.
        enriched.TryAdd("Enriched_Type", type);
        enriched.TryAdd("Enriched_EventName", name!);
        // The "o" format gives a round-trip ISO 8601 UTC timestamp.
        enriched.TryAdd("Enriched_DateTime", item.Timestamp.UtcDateTime.ToString("o"));
        if (success is not null)
            enriched.TryAdd("Enriched_Success", success == true ? "True" : "False");

        return enriched;
    }

    internal static void WithTestProcessorIfTests(this ApplicationInsightsExporterOptions options)
    {
        if (LocalEnvironment.Instance.UiPathRobotRunningTests() is false)
            return;

        // The directory is created with Everyone access before the processor is attached, so test
        // processes under other accounts can write to the shared file.
        TraceUtils.EnsureDirectoryExistsWithEveryoneAccess(DirPath);
        options.CustomProcessor = Process;
    }
}
