/*
 * Wraps a single inlay hint so it can be sent back for resolution.
 */
#nullable disable
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal class InlayHintResolve
    {
        public InlayHint Hint { get; set; }
    }
}
