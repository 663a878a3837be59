/*
 * Carries the new OmniSharp status, along with the project and language it concerns, to handlers
 * of a status-changed event.
 */
using System;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Analysis;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Models;

internal class OmnisharpStatusChangedEventArgs(string projectName, string languageName, OmnisharpStatus omnisharpStatus) : EventArgs
{
    public string ProjectName { get; } = projectName;

    public string LanguageName { get; } = languageName;

    public OmnisharpStatus OmnisharpStatus { get; } = omnisharpStatus;
}
