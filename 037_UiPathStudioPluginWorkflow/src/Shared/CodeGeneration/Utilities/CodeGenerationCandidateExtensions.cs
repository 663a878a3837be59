using System;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration.Utilities
{
    /// <summary>
    /// What the code editor's generation adornments read from the C# syntax: which comments and empty
    /// declarations can have code generated for them, the prompt that each gives, and where the code goes.
    /// </summary>
    public static class CodeGenerationCandidateExtensions
    {
        /// <summary>What starts a line comment that asks for code.</summary>
        public const string CommentPrefix = "//";

        /// <summary>A comment is a candidate when it says something once its markers are gone.</summary>
        public static bool IsCommentCandidate(this string comment)
        {
            return !string.IsNullOrWhiteSpace(comment.GetCommentCandidatePrompt());
        }

        /// <summary>The comment's text without its markers: the lines trimmed and joined by new lines.</summary>
        public static string GetCommentCandidatePrompt(this string comment)
        {
            if (comment == null)
            {
                return string.Empty;
            }

            var text = comment.Trim();
            if (text.StartsWith("/*", StringComparison.Ordinal))
            {
                text = text.Substring(2);
                if (text.EndsWith("*/", StringComparison.Ordinal))
                {
                    text = text.Substring(0, text.Length - 2);
                }
            }

            var lines = text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)
                .Select(line => line.Trim().TrimStart('/', '*').Trim())
                .Where(line => line.Length > 0);
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>A type with no members, or a method or local function whose block holds no statement.</summary>
        public static bool IsBodyEmpty(this SyntaxNode node)
        {
            return node switch
            {
                TypeDeclarationSyntax type => type.OpenBraceToken.Span.Length > 0 && type.Members.Count == 0,
                EnumDeclarationSyntax enumeration => enumeration.OpenBraceToken.Span.Length > 0 && enumeration.Members.Count == 0,
                MethodDeclarationSyntax method => method.Body != null && method.Body.Statements.Count == 0,
                LocalFunctionStatementSyntax function => function.Body != null && function.Body.Statements.Count == 0,
                _ => false
            };
        }

        /// <summary>The brace that opens the declaration's body; none for a declaration without a block.</summary>
        public static SyntaxToken? GetOpenBraceToken(this SyntaxNode node)
        {
            SyntaxToken? token = node switch
            {
                BaseTypeDeclarationSyntax type => type.OpenBraceToken,
                MethodDeclarationSyntax method => method.Body?.OpenBraceToken,
                LocalFunctionStatementSyntax function => function.Body?.OpenBraceToken,
                _ => null
            };
            return token.HasValue && token.Value.Span.Length > 0 ? token : null;
        }

        /// <summary>The (zero-based) line of the body's opening brace; the declaration's first line without one.</summary>
        public static int GetBodyStartLine(this SyntaxNode node)
        {
            var brace = node.GetOpenBraceToken();
            var span = brace?.Span ?? node.Span;
            return node.SyntaxTree.GetLineSpan(span).StartLinePosition.Line;
        }

        /// <summary>The documentation comment above the declaration, if it has one.</summary>
        public static SyntaxTrivia? GetDocumentationComment(this SyntaxNode node)
        {
            foreach (var trivia in node.GetLeadingTrivia())
            {
                if (trivia.IsKind(SyntaxKind.SingleLineDocumentationCommentTrivia) || trivia.IsKind(SyntaxKind.MultiLineDocumentationCommentTrivia))
                {
                    return trivia;
                }
            }

            return null;
        }

        /// <summary>
        /// What to generate for an empty declaration: its documentation comment's text, followed by the
        /// declaration itself.
        /// </summary>
        public static string GetGenerationPrompt(this SyntaxNode node)
        {
            var declaration = node.WithoutLeadingTrivia().ToString().Trim();
            var documentation = node.GetDocumentationComment();
            if (!documentation.HasValue)
            {
                return declaration;
            }

            return documentation.Value.ToFullString().GetCommentCandidatePrompt() + Environment.NewLine + declaration;
        }

        /// <summary>The kind of declaration, as the adornment names it.</summary>
        public static string ToAdornmentText(this SyntaxKind kind)
        {
            return kind switch
            {
                SyntaxKind.ClassDeclaration => "class",
                SyntaxKind.StructDeclaration => "struct",
                SyntaxKind.InterfaceDeclaration => "interface",
                SyntaxKind.RecordDeclaration => "record",
                SyntaxKind.RecordStructDeclaration => "record struct",
                SyntaxKind.EnumDeclaration => "enum",
                SyntaxKind.MethodDeclaration => "method",
                SyntaxKind.LocalFunctionStatement => "local function",
                _ => kind.ToString()
            };
        }
    }
}
