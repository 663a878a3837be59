/*
 * Carries the array of inlay hints returned for a document query.
 */
#nullable disable
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal class InlayHintResponse
    {
        public InlayHint[] InlayHints { get; set; }
    }
}
