/*
 * Plain data model for one inline hint: where it sits, its label and tooltip, extra data and text
 * edits.
 */
#nullable disable
namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Models
{
    internal class InlayHint
    {
        public V2.Point Position { get; set; }

        public string Label { get; set; }

        public string Tooltip { get; set; }

        public object Data { get; set; }

        public LinePositionSpanTextChange[] TextEdits { get; set; }
    }
}
