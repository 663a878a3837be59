/*
 * Collects every exported activity in one static queue shared by all instances, so tests can
 * inspect or clear what any exporter sent.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using OpenTelemetry;

namespace UiPath.Robot.Core.Telemetry;

public class TestExporter : BaseExporter<Activity>
{
    private static readonly ConcurrentQueue<Activity> ExportedActivities = new();
    public static IEnumerable<Activity> Exported => ExportedActivities;

    public static void ClearExported()
    {
        // Dequeues until empty, and items enqueued concurrently during the drain may be removed
        // too.
        while (ExportedActivities.TryDequeue(out _)) { }
    }

    public override ExportResult Export(in Batch<Activity> batch)
    {
        foreach (var exportedItem in batch)
        {
            ExportedActivities.Enqueue(exportedItem);
        }

        return ExportResult.Success;
    }
}
