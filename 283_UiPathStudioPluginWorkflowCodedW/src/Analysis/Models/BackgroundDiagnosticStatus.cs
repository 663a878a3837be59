using System;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    /// <summary>
    /// Started is explicitly zero, so a default value reads as Started.
    /// </summary>
    internal enum BackgroundDiagnosticStatus
    {
        Started = 0,
        Progress,
        Finished
    }
}
