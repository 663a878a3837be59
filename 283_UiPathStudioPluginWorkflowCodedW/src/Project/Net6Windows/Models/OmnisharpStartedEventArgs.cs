using System;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Models
{
    /// <summary>
    /// Raised with the project configuration files in use. ProjectFiles starts empty rather than
    /// null, so handlers can enumerate it directly.
    /// </summary>
    internal class OmnisharpStartedEventArgs:EventArgs
    {
        /// <summary>
        /// The list of .json settings files that comprise the configuration the solution put in to place by omnisharp
        /// <example>/.assistant/Sample.Project.Cfg/project.json</example>
        /// </summary>
        public IList<string> ProjectFiles { get; set; } = new List<string>();
    }
}
