/*
 * Finds places in an editor snapshot where code could be generated. These are comments whose text
 * passes IsCommentCandidate, and type, method or local function declarations whose body is empty.
 * Each query parses the snapshot text on its own, and every hit is wrapped in a candidate object
 * tied to that snapshot.
 */
using ActiproSoftware.Text;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Adornments;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Analysis
{
    public class GenerationCandidateAnalysisService : IGenerationCandidateAnalysisService
    {
        public IEnumerable<CodeGenerationCandidate> QueryCodeGenerationCandidates(ITextSnapshot snapshot)
        {
            var comments = QueryCommentCandidates(snapshot);
            var declarations = QueryDeclarationCandidates(snapshot);

            // Comment candidates come before declaration candidates. ToList runs both lazy queries
            // now, so the parsing happens during this call.
            return comments.Concat(declarations).ToList();
        }

        private static IEnumerable<CodeGenerationCandidate> QueryCommentCandidates(ITextSnapshot snapshot)
        {
            // Only single-line and multi-line comment trivia is kept. Documentation comments have
            // their own syntax kinds and are not included.
            return CSharpSyntaxTree.ParseText(snapshot.GetText())
                .GetRoot()
                .DescendantTrivia()
                .Where(node => node.IsKind(Microsoft.CodeAnalysis.CSharp.SyntaxKind.SingleLineCommentTrivia) || node.IsKind(Microsoft.CodeAnalysis.CSharp.SyntaxKind.MultiLineCommentTrivia))
                .Where(comment => comment.ToString().IsCommentCandidate())
                .Select(comment => new CodeGenerationCommentCandidate(comment, snapshot));
        }

        private static IEnumerable<CodeGenerationCandidate> QueryDeclarationCandidates(ITextSnapshot snapshot)
        {
            return CSharpSyntaxTree.ParseText(snapshot.GetText())
                .GetRoot()
                .DescendantNodes()
                .Where(node => node is Microsoft.CodeAnalysis.CSharp.Syntax.BaseTypeDeclarationSyntax
                    || node is Microsoft.CodeAnalysis.CSharp.Syntax.MethodDeclarationSyntax
                    || node is Microsoft.CodeAnalysis.CSharp.Syntax.LocalFunctionStatementSyntax)
                .Where(node => node.IsBodyEmpty())
                .Select(node => new CodeGenerationDeclarationCandidate(node, snapshot));
        }
    }
}
