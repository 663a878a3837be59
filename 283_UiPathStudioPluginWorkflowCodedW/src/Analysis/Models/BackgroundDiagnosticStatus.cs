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

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    /// <summary>
    /// The body of the server's "BackgroundDiagnosticStatus" event: where the background analysis of the
    /// project's files stands.
    /// </summary>
    internal class BackgroundDiagnosticStatusMessage
    {
        public BackgroundDiagnosticStatus Status { get; set; }

        public int NumberProjects { get; set; }

        public int NumberFilesTotal { get; set; }

        public int NumberFilesRemaining { get; set; }
    }
}
