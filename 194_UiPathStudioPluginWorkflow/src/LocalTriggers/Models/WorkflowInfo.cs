/*
 * Pairs a workflow's loaded DynamicActivity with its path relative to the project.
 */
using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Models
{
    public class WorkflowInfo
    {
        public DynamicActivity DynamicActivity { get; set; }

        public string RelativePath { get; set; }
    }
}
