/*
 * Holds one workflow file path and the names of references found missing for it, starting with an
 * empty list.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.TextExpressionCleanup.Models
{
    public class WorkflowCleanupFix
    {
        public string WorkflowFilePath { get; internal set; }

        public IReadOnlyCollection<string> ReferencesNames { get; internal set; } = new List<string>();
    }
}
