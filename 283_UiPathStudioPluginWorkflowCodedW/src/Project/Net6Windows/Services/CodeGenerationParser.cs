/*
 * Pulls C# code out of a code-generation result and narrows it to the part that the request
 * targets. The public entry point first takes the code from any ```csharp fenced blocks, or uses
 * the whole raw text when there are none, then parses it with Roslyn. When the request names a
 * target type, the matching type declaration is chosen first. When it names a target method, that
 * method is then looked for inside the chosen type, or across the whole file if no type was
 * chosen. The chosen node's inner text becomes the generated code. Sibling types, sibling methods
 * and the file's using directives are returned beside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services
{
    internal class CodeGenerationParser : ICodeGenerationParser
    {
        public async Task<CodeGenerationChanges> ParseCodeChanges(CodeGenerationParseRequestData requestData, CancellationToken cancellationToken = default)
        {
            return await ParseCodeChangesInternal(GetCodeBlock(requestData.CodeGenerationResult), requestData, cancellationToken);
        }

        private static string GetCodeBlock(CodeGenerationRawResult rawResult)
        {
            // Each match captures only the text up to the first backtick after the fence opener,
            // and fenced blocks are joined with nothing between them. Evaluating the matches can
            // throw a RegexMatchTimeoutException once the 100 ms limit set on the regex is
            // exceeded.
            var matches = CodeBlockRegex.Matches(rawResult.Code);
            // No matches, check if code is valid
            if (matches.Count == 0)
            {
                // Without fences, the raw text is kept as it is when a syntax root is available,
                // otherwise an empty string is returned.
                return CSharpSyntaxTree.ParseText(rawResult.Code).TryGetRoot(out _) ? rawResult.Code : string.Empty;
            }

            var result = string.Empty;
            foreach (Match match in matches)
            {
                if (match.Success)
                {
                    result += match.Groups["code"].Value;
                }
            }

            return result;
        }
        private static async Task<CodeGenerationChanges> ParseCodeChangesInternal(string code, CodeGenerationParseRequestData requestData, CancellationToken cancellationToken = default)
        {
            // An empty code string still parses, into a compilation unit with no members, so the
            // result is then just a newline.
            var syntaxNode = await CSharpSyntaxTree.ParseText(code, cancellationToken: cancellationToken).GetRootAsync(cancellationToken);

            if (syntaxNode is not CompilationUnitSyntax compilationUnitSyntax)
            {
                return null;
            }

            var additionalMembers = Enumerable.Empty<MemberDeclarationSyntax>();
            var additionalClasses = Enumerable.Empty<MemberDeclarationSyntax>();
            MemberDeclarationSyntax model = null;

            // The type is narrowed before the method so that the method search stays inside the
            // chosen type. If no type of the target's kind exists, the model stays null and the
            // method search below falls back to the whole compilation unit.
            if (requestData.TargetObject is not null)
            {
                (model, additionalClasses) = GetContainingObject(compilationUnitSyntax, requestData.TargetObject);
            }

            if (requestData.TargetMethod is not null)
            {
                if (model is not null)
                {
                    (model, additionalMembers) = GetContainingMethod(model, requestData.TargetMethod);
                }
                else
                {
                    (model, additionalMembers) = GetContainingMethod(compilationUnitSyntax, requestData.TargetMethod);
                }
            }

            var result = string.Empty;
            if (model is not null)
            {
                // Only the inner text is kept. An expression-bodied method or local function has
                // no Body, so the result becomes null and GeneratedCode ends up as just "\n".
                result = model switch
                {
                    TypeDeclarationSyntax targetDeclaration => GetBody(targetDeclaration),
                    EnumDeclarationSyntax targetEnumDeclaration => targetEnumDeclaration.Members.ToString(),
                    BaseMethodDeclarationSyntax methodDeclaration => methodDeclaration.Body?.Statements.ToString(),
                    GlobalStatementSyntax { Statement: LocalFunctionStatementSyntax statement } => statement.Body?.Statements.ToString(),
                    _ => result
                };
            }
            else
            {
                // With no target found, every top-level member is concatenated. If the first
                // member is a namespace, only that namespace's members are used. The additional
                // collections are cleared so nothing is reported twice.
                result = GetMembers(compilationUnitSyntax).Aggregate(result,
                    (current, additionalMember) =>
                        current + additionalMember);
                additionalMembers = Enumerable.Empty<MemberDeclarationSyntax>();
                additionalClasses = Enumerable.Empty<MemberDeclarationSyntax>();
                if (requestData.TargetMethod is null)
                {
                    // Test if any type or method declarations exist
                    var hasAnyTypes = compilationUnitSyntax.DescendantNodes().Any(node =>
                        node is BaseTypeDeclarationSyntax or MethodDeclarationSyntax or LocalFunctionStatementSyntax);
                    if (!hasAnyTypes)
                    {
                        result = result.ToMethodDeclaration("YourMethod").NormalizeWhitespace().ToString();
                    }
                }
            }

            return new CodeGenerationChanges
            {
                GeneratedCode = result + "\n",
                RawCode = requestData.CodeGenerationResult.Code,
                AdditionalClasses = additionalClasses,
                AdditionalMembers = additionalMembers,
                AdditionalUsingDirectives = compilationUnitSyntax.Usings,
            };
        }

        /// <summary>
        /// When the first top-level member is a namespace, only its members are returned, and any
        /// other top-level members are ignored. Nodes that are neither compilation units nor types
        /// fall back to all descendant member declarations.
        /// </summary>
        private static IEnumerable<MemberDeclarationSyntax> GetMembers(SyntaxNode node)
        {
            return node switch
            {
                CompilationUnitSyntax syntaxNode when syntaxNode.Members.FirstOrDefault() is BaseNamespaceDeclarationSyntax namespaceDeclarationSyntax
                    => namespaceDeclarationSyntax.Members,
                CompilationUnitSyntax syntaxNode
                    => syntaxNode.Members,
                TypeDeclarationSyntax targetDeclaration => targetDeclaration.Members,
                _ => node.DescendantNodes().OfType<MemberDeclarationSyntax>(),
            };
        }
        
        /// <summary>
        /// Candidates are limited to types of the same syntax kind as the target, so a class target
        /// never selects a struct or an enum. An exact identifier match wins, otherwise the first
        /// same-kind type is used. The returned others are every type declaration except the chosen
        /// one, including those of other kinds. If no type has the target's kind, the chosen type
        /// is null and all types are returned as others.
        /// </summary>
        private static (MemberDeclarationSyntax containingObject, IEnumerable<MemberDeclarationSyntax> additionalObjects) GetContainingObject(SyntaxNode node, BaseTypeDeclarationSyntax target)
        {
            var containingObject = GetMembers(node);
            if (containingObject is null)
            {
                return new(null, null);
            }

            if (target is null)
            {
                return new(null, containingObject);
            }
            
            
            var containingObjects = containingObject.OfType<BaseTypeDeclarationSyntax>().ToArray();
            var matchingTypes = containingObjects.Where(syntax => syntax.Kind() == target.Kind()).ToArray();
                
            var firstClass = matchingTypes.FirstOrDefault(syntax =>
                    syntax.Identifier.Text == target.Identifier.Text)
                ?? matchingTypes.FirstOrDefault();
            var others = containingObjects.Except(new[] { firstClass });
            return new(firstClass, others);
        }

        /// <summary>
        /// Local functions written as top-level statements are converted to method declarations so
        /// that they compete with ordinary methods. Matching relaxes step by step: name, return
        /// type and parameter list first, then name and return type, then name alone, then the
        /// first method found. Return types and parameter lists are compared as source text, so
        /// "(int  a)" does not equal "(int a)" and falls through to the next test. Only methods are
        /// returned as others, so fields and properties beside them are dropped.
        /// </summary>
        private static (MemberDeclarationSyntax containingMethod, IEnumerable<MemberDeclarationSyntax> additionalMethods) GetContainingMethod(SyntaxNode node, MethodDeclarationSyntax target)
        {
            var containingMethod = GetMembers(node);
            if (containingMethod is null)
            {
                return new(null, null);
            }

            if (target is null)
            {
                return new(null, containingMethod);
            }
            
            var containingObject = containingMethod as MemberDeclarationSyntax[] ?? containingMethod.ToArray();
            var containingMethods = containingObject.OfType<MethodDeclarationSyntax>().ToList();
            containingMethods.AddRange(
                containingObject.OfType<GlobalStatementSyntax>()
                    .Where(globalStatement => globalStatement.Statement is LocalFunctionStatementSyntax)
                    .Select(globalStatement => (globalStatement.Statement as LocalFunctionStatementSyntax).ToMethodDeclaration()));
                
            var firstMethod = containingMethods.FirstOrDefault(syntax =>
                    syntax.Identifier.Text == target.Identifier.Text && syntax.ReturnType?.ToString() == target.ReturnType?.ToString() && syntax.ParameterList.ToString() == target.ParameterList.ToString())
                ?? containingMethods.FirstOrDefault(syntax =>
                    syntax.Identifier.Text == target.Identifier.Text && syntax.ReturnType?.ToString() == target.ReturnType?.ToString())
                ?? containingMethods.FirstOrDefault(syntax =>
                    syntax.Identifier.Text == target.Identifier.Text)
                ?? containingMethods.FirstOrDefault();
            var others = containingMethods.Except(new[] { firstMethod });
            return new(firstMethod, others);
        }

        /// <summary>
        /// A type holding a single nested type whose source text contains the outer type's name is
        /// unwrapped recursively. For example, Outer { class Inner : Base&lt;Outer&gt; { ... } }
        /// yields Inner's members rather than Inner itself.
        /// </summary>
        private static string GetBody(TypeDeclarationSyntax target)
        {
            if (target.Members.Count == 0) return string.Empty;
            if (target.Members.Count == 1)
            {
                var name = target.Identifier.ToString();
                if (target.Members.FirstOrDefault() is TypeDeclarationSyntax className && className.ToString().Contains(name))
                {
                    return GetBody(className);
                }
            }

            return target.Members.ToString();
        }
        
        private static readonly Regex CodeBlockRegex = new("```csharp(?<code>[^```]*)```", RegexOptions.IgnoreCase | RegexOptions.Compiled, TimeSpan.FromMilliseconds(100));
    }
}
