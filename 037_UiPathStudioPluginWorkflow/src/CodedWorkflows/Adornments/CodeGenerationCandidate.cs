/*
 * Base class for an editor adornment that offers code generation, holding its label, prompt,
 * insertion point and request source. Subclasses set the init-only properties in their
 * constructors and then call Initialize, which stores the snapshot range and derives the tag key
 * from it.
 */
using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;

using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments
{
    public class CodeGenerationCandidate
    {
        public string AdornmentText { get; protected init; }
        public TextSnapshotRange SnapshotRange { get; private set; }
        public CodeGenerationCandidateTag Key { get; private set; }
        public string GenerationPrompt { get; protected init; }
        public int InsertionLine { get; protected init; }
        public int InsertionOffset { get; protected init; }
        public CodeGenerationRequestSource RequestSource { get; protected init; }

        protected void Initialize(TextSnapshotRange snapshotRange)
        {
            SnapshotRange = snapshotRange;
            // The key depends only on the start offset of the range's first line and on the
            // range's end offset. For example, a first line starting at 10 and a range ending at
            // 50 give 10*17 + 50*37 = 2020.
            Key = new CodeGenerationCandidateTag(snapshotRange.StartLine.StartOffset * 17 + snapshotRange.EndOffset * 37);
        }

        protected CodeGenerationCandidate()
        {
        }
    }
}
