/*
 * Candidate for a declaration syntax node that offers to implement its body. The constructor takes
 * the insertion line and offset from the node's body start and open brace, and builds the label
 * and prompt from the node. It then attaches a range that starts at the node's documentation
 * comment when there is one, or else covers the node's own span.
 */
using ActiproSoftware.Text;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;

using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration.Utilities;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments
{
    public class CodeGenerationDeclarationCandidate : CodeGenerationCandidate
    {
        public CodeGenerationDeclarationCandidate(SyntaxNode node, ITextSnapshot snapshot)
        {
            InsertionLine = node.GetBodyStartLine() + 1;
            // Points just after the open brace, and falls back to offset 0 when the node has no
            // brace token.
            InsertionOffset = node.GetOpenBraceToken()?.Span.Start + 1 ?? 0;
            AdornmentText = string.Format(Shared.LocalizationResources.strings.Adornment_ImplementCandidate, node.Kind().ToAdornmentText());
            GenerationPrompt = node.GetGenerationPrompt();
            RequestSource = CodeGenerationRequestSource.ImplementAdornment;

            var snapshotRange = GetTextSnapshotRange(node, snapshot);
            Initialize(snapshotRange);
        }

        private TextSnapshotRange GetTextSnapshotRange(SyntaxNode node, ITextSnapshot snapshot)
        {
            var documentationComment = node.GetDocumentationComment();
            if (!documentationComment.HasValue)
            {
                return new TextSnapshotRange(snapshot, node.Span.Start, node.Span.End);
            }

            // The start is moved back three characters, the length of the triple-slash marker,
            // from the comment span. The range ends where the documentation comment ends, not
            // where the node ends.
            return new TextSnapshotRange(snapshot, documentationComment.Value.Span.Start - "///".Length, documentationComment.Value.Span.End);
        }
    }
}
