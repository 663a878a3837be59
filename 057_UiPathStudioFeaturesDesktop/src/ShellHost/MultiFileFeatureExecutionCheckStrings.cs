/*
 * Groups four title strings for running or debugging a project or file.
 */
namespace UiPath.Studio.Features.Desktop.ShellHost;

public sealed record MultiFileFeatureExecutionCheckStrings(
    string RunProjectTitle,
    string RunFileTitle,
    string DebugProjectTitle,
    string DebugFileTitle);
