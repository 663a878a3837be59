using System.Collections.Generic;
using UiPath.Studio.Analyzer.Models;

namespace UiPath.Studio.DataBaseServer.Shared.Models.Workflow
{
    /// <summary>
    /// A parsed workflow: its root activity, its arguments, the namespaces it imports and its project.
    /// </summary>
    public class WorkflowModel : IWorkflowModel
    {
        public string DisplayName { get; set; }

        public IActivityModel Root { get; set; }

        public IReadOnlyCollection<IArgumentModel> Arguments { get; set; } = new List<IArgumentModel>();

        public IReadOnlyCollection<string> ImportedNamespaces { get; set; } = new List<string>();

        public IProjectSummary Project { get; set; }
    }
}
