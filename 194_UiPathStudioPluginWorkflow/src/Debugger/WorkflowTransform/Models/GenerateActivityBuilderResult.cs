/*
 * Pairs a generated ActivityBuilder with an error message from the step that produced it.
 */
using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Debugger.WorkflowTransform.Models
{
    public class GenerateActivityBuilderResult
    {
        public ActivityBuilder ActivityBuilder { get; set; }
        public string Error { get; set; }
    }
}
