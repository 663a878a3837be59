/*
 * Intra-line spacer tag carrying an optional candidate, whose Key comes from that candidate and is
 * null when none is set.
 */
using ActiproSoftware.Text.Tagging;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments
{
    public class CodeGenerationTag : IIntraLineSpacerTag
    {
        public double BottomMargin { get; }
        public object Key => Candidate?.Key;
        public double TopMargin { get; set; }
        public CodeGenerationCandidate? Candidate { get; set; }
    }
}
