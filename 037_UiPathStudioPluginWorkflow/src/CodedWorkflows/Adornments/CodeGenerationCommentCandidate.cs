/*
 * Candidate built from a single comment's trivia. Its range covers the comment span in the
 * snapshot, and the comment text is turned into the generation prompt.
 */
using ActiproSoftware.Text;

using Microsoft.CodeAnalysis;

using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration.Utilities;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments
{
    public class CodeGenerationCommentCandidate : CodeGenerationCandidate
    {
        public CodeGenerationCommentCandidate(SyntaxTrivia comment, ITextSnapshot snapshot)
        {
            AdornmentText = Shared.LocalizationResources.strings.Adornment_GenerateComment;
            var snapshotRange = new TextSnapshotRange(snapshot, comment.Span.Start, comment.Span.End);
            GenerationPrompt = snapshotRange.Text.GetCommentCandidatePrompt();
            // Generated code goes after the comment. A comment ending on line index 4 gives
            // InsertionLine 5, and InsertionOffset is the offset just past that line's terminator.
            InsertionLine = snapshotRange.EndLine.Index + 1;
            InsertionOffset = snapshotRange.EndLine.EndOffsetIncludingLineTerminator;
            RequestSource = CodeGenerationRequestSource.CommentAdornment;
            Initialize(snapshotRange);
        }
    }
}
