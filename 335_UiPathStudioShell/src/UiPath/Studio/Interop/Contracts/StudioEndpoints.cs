/*
 * Builds the names Studio processes use to find each other: random pipe names and per-process
 * status file paths in a UiPath\Studio folder under the temp directory.
 */
using System;
using System.IO;

namespace UiPath.Studio.Interop.Contracts;

/// <summary>
/// Pipe-name and status-file path helpers for the terminal interop.
/// </summary>
public static class StudioEndpoints
{
    /// <summary>Prefix of every generated pipe name.</summary>
    public const string PipeNamePrefix = @"UiPathStudio_";

    public const string StudioProcessName = "UiPath.Studio";

    public const string HelmProcessName = "UiPath.Studio.Helm";

    /// <summary>
    /// The "N" format gives 32 hex digits with no hyphens.
    /// </summary>
    public static string GeneratePipeName() => PipeNamePrefix + Guid.NewGuid().ToString("N");

    /// <summary>
    /// Creates the status folder as a side effect, so for process 1234 the returned path ends in
    /// Studio_1234.status.
    /// </summary>
    public static string GetStatusFilePath(int processId)
    {
        var statusDir = GetStatusFilesDir();
        Directory.CreateDirectory(statusDir);
        return Path.Combine(statusDir, $"Studio_{processId}.status");
    }

    public static string GetLifecycleStatusFilePath(int processId)
    {
        var statusDir = GetStatusFilesDir();
        Directory.CreateDirectory(statusDir);
        return Path.Combine(statusDir, $"StudioLifecycle_{processId}.status");
    }

    public static string GetStatusFilesDir()
    {
        return Path.Combine(Path.GetTempPath(), "UiPath", "Studio");
    }
}
