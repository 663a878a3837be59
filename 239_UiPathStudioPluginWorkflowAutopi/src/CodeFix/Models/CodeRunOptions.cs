/*
 * Immutable records carrying a code run's output, error flag and optional log lines.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.CodeFix.Models;

public record RunLogEntry(string Source, string Level, string Message);

/// <summary>
/// LogEntries is null, not empty, when the caller omits it.
/// </summary>
public record RunResult(string Output, bool HasErrors, List<RunLogEntry> LogEntries = null);
