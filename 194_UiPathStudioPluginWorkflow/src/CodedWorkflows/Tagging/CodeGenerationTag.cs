using ActiproSoftware.Text;
using ActiproSoftware.Text.Tagging;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Tagging;

/// <summary>
/// A place in a coded workflow where code can be generated: the hint text shown there, and the
/// prompt and insertion point that clicking the hint sends to the code generation service.
/// </summary>
public class CodeGenerationCandidate
{
    public string AdornmentText { get; set; }

    public string GenerationPrompt { get; set; }

    public int InsertionLine { get; set; }

    public int InsertionOffset { get; set; }

    public TextSnapshotRange SnapshotRange { get; set; }

    public CodeGenerationRequestSource RequestSource { get; set; }
}

/// <summary>
/// Tags a code generation candidate; its line gets a top margin where the adornment manager draws
/// the hint.
/// </summary>
public class CodeGenerationTag : IIntraLineSpacerTag
{
    /// <summary>The room left above the candidate's line for the hint.</summary>
    public const double HintMargin = 20;

    public CodeGenerationTag(CodeGenerationCandidate candidate)
    {
        Candidate = candidate;
    }

    public CodeGenerationCandidate Candidate { get; }

    public object Key => Candidate;

    public double TopMargin => HintMargin;

    public double BottomMargin => 0;
}
