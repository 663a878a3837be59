/*
 * Carries the inputs of one trigger transform: the starting workflow, output path, other workflow
 * paths, expression language, project folder and a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Models
{
    public class TransformArgs
    {
        public WorkflowInfo StartingWorkflow { get; set; }

        public string GeneratedWorkflowPath { get; set; }

        public List<string> OtherWorkflows { get; set; }

        public ExpressionLanguage ExpressionLanguage { get; set; }

        public string ProjectDirectory { get; set; }

        public CancellationToken CancellationToken { get; set; }
    }
}
