/*
 * Generates code from a user prompt and writes it into the open editor document. Run parses the
 * document with Roslyn to find the type and method around the caret offset, builds a request from
 * type definitions in the design-time assembly, the file's field and property declarations and an
 * object browser outline, and posts it as JSON to the code generation service. The response,
 * together with the found type and method, goes to the parser, and InsertCode splices the result
 * into the text, adjusts comments by request source, adds members, classes and usings, and
 * replaces the whole document. _containingObject and _containingMethod are set while the request
 * is built and read again during insertion, so that order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.LLParser;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.LanguageModel.Workflow;
using UiPath.Shared;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.OnlineServices.Models;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Utilities;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows.Generation.Models;
using UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration.Utilities;
using CandidateExtensions = UiPath.Studio.Plugin.Workflow.Shared.CodeGeneration.Utilities.CodeGenerationCandidateExtensions;


namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services;

internal class CodeGenerationRequest
{
    private CodeGenerationRequestData? _requestData;
    private CodeGenerationRawResult? _responseData;
    /// <summary>
    /// Set in GetGenerationRequestAsync to the last type declaration, in document order, whose span
    /// touches the offset; for nested types that is the innermost one, and it is null when the
    /// offset lies outside every type.
    /// </summary>
    private BaseTypeDeclarationSyntax? _containingObject;
    /// <summary>
    /// Found the same way as _containingObject for methods; null when the offset is not inside a
    /// method, which makes the Action source fall back to the containing type.
    /// </summary>
    private MethodDeclarationSyntax? _containingMethod;
    private readonly IEditorDocument _editorDocument;
    private readonly CodeGenerationOptions _options;
    private readonly ICodeGenerationParser _codeGenerationParser;
    private readonly DesignTimeAssemblyCompilationCache _designTimeAssemblyCache;
    private readonly IObjectBrowserWorkflowService? _objectBrowserWorkflowService;
    private readonly ICloudApiClient _apiClient;
    private readonly IConnectionSettingsService _connectionSettingsService;

    public CodeGenerationRequest(IEditorDocument document, CodeGenerationOptions options, DesignTimeAssemblyCompilationCache designTimeAssemblyCache, ICodeGenerationParser codeGenerationParser, IConnectionSettingsService connectionSettingsService, ICloudApiClient apiClient, IObjectBrowserWorkflowService? objectBrowserWorkflowService = null)
    {
        _editorDocument = document;
        _options = options;
        _designTimeAssemblyCache = designTimeAssemblyCache;
        _codeGenerationParser = codeGenerationParser;
        _objectBrowserWorkflowService = objectBrowserWorkflowService;
        _connectionSettingsService = connectionSettingsService;
        _apiClient = apiClient;
    }

    /// <summary>
    /// The steps must run in this order: building the request sets the containing type and method
    /// that the parse data and InsertCode rely on.
    /// </summary>
    public async Task<CodeGenerationChanges> Run(CancellationToken cancellationToken)
    {
        _requestData = await GetGenerationRequestAsync(_options, _editorDocument, cancellationToken);
        _responseData = await SendRequestAsync(_requestData, cancellationToken);

        // Passes the target type, target method and raw service response to the parser, which
        // turns them into generated code, extra members, classes and usings.
        var filesFromDesignTimeCompiler = new CodeGenerationParseRequestData()
        {
            TargetObject = _containingObject,
            TargetMethod = _containingMethod,
            CodeGenerationResult = _responseData
        };

        var codeChanges = await _codeGenerationParser.ParseCodeChanges(filesFromDesignTimeCompiler, cancellationToken);
        await InsertCode(_editorDocument, _options, codeChanges);

        return codeChanges!;
    }

    private async Task<CodeGenerationRequestData> GetGenerationRequestAsync(CodeGenerationOptions options, IEditorDocument document, CancellationToken cancellationToken = default)
    {

        // Parses a fresh Roslyn tree from the current snapshot text, independent of the editor's
        // own parser, so offsets match the snapshot exactly.
        var compilationUnit = (CompilationUnitSyntax) await CSharpSyntaxTree.ParseText(document.CurrentSnapshot.GetText()).GetRootAsync(cancellationToken);
        _containingObject = compilationUnit.DescendantNodes().OfType<BaseTypeDeclarationSyntax>().LastOrDefault(syntax => syntax.Span.IntersectsWith(options.Offset));
        _containingMethod = compilationUnit.DescendantNodes().OfType<MethodDeclarationSyntax>().LastOrDefault(syntax => syntax.Span.IntersectsWith(options.Offset));

        // Queries the simple name "Descriptors" plus the containing type's name; with no
        // containing type the null entry simply matches no type. Nothing is loaded until the Lazy
        // value is read below.
        var queryTypes = LazyLoadTypeDefinitions(new[] { "Descriptors", _containingObject?.Identifier.ToString()! });

        // Covers every field and property in the whole file, not only the target type; fields
        // contribute their declaration without modifiers, properties their full text, and all are
        // joined with commas.
        var fields = compilationUnit.DescendantNodes().OfType<FieldDeclarationSyntax>().Select(declarationSyntax => $"{declarationSyntax.Declaration}");
        var properties = compilationUnit.DescendantNodes().OfType<PropertyDeclarationSyntax>().Select(declarationSyntax => $"{declarationSyntax}");
        var variables = fields.Concat(properties);

        // Reading queryTypes.Value runs the lazy lookup here, so an AssemblyCacheException
        // surfaces from this point when no design-time assembly is available.
        var typeDefinitions = new TypeDefinitionBuilder()
            .WithTypes(queryTypes.Value)
            .IncludeNonPublicProperties()
            .IncludeNestedTypes()
            .IncludeStaticMemberTypes()
            .FullyQualifyNamespaces(false)
            .Build();

        var requestData = new CodeGenerationRequestData
        {
            TypeDefinitions = typeDefinitions,
            Variables = string.Join(",", variables),
            UserRequest = options.PromptText,
            MethodName = _containingMethod?.Identifier.ToString(),
            ClassName = _containingObject?.Identifier.ToString()
        };

        // Empty string when no object browser service was supplied or it returns no applications.
        requestData.Objects = await ExtractObjectDefinitions(cancellationToken);
        requestData.CodeCompletionType = "Write the code that implements the requirements.";
        requestData.UseRefinedGoal = true;

        return requestData;
    }

    private async Task<CodeGenerationRawResult?> SendRequestAsync(CodeGenerationRequestData requestDataData, CancellationToken cancellationToken = default)
    {
        // The request is serialized with camelCase property names to match the service's JSON
        // contract.
        var requestContent = new StringContent(JsonSerializer.Serialize(requestDataData, new JsonSerializerOptions(JsonSerializerDefaults.General)
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
            WriteIndented = true,
        }), System.Text.Encoding.UTF8, "application/json");

        // The endpoint and tenant id come from the current connection settings; the tenant is sent
        // as a header and the call is given 60 seconds.
        var settings = await _connectionSettingsService.GetCurrentSettings(cancellationToken);
        var codeGenerationUrl = settings.GetServiceUrl(settings.OnlineServicesUrls.CodeGenerationUrl);
        return await _apiClient.RequestAsync<CodeGenerationRawResult>(new Uri(codeGenerationUrl),
            HttpMethod.Post,
            requestContent, 
            TimeSpan.FromSeconds(60),
            new Dictionary<string, string>
            {
                { "X-UIPATH-TenantId", settings?.TenantId }
            },
            cancellationToken: cancellationToken);
    }

    // Directly loading the types that are used into the current app domain throws an exception related to handling ActivityImplementationExceptions
    // Lazy loading the types and only loading the types that are used solves the problem
    private Lazy<List<Type>> LazyLoadTypeDefinitions(IEnumerable<string> queryTypes)
    {
        // The cache is checked when the value is first read, not when the Lazy is created.
        // Exported types are matched by simple name only, so same-named types from different
        // namespaces are all included.
        return new Lazy<List<Type>>(() =>
        {
            if (_designTimeAssemblyCache.GetCurrentAssembly() == null)
            {
                throw new AssemblyCacheException();
            }

            return _designTimeAssemblyCache.GetCurrentAssembly()!.GetExportedTypes()
                .Where(t => queryTypes.Contains(t.Name))
                .ToList();
        });
    }

    /// <summary>
    /// Builds an indented outline of applications, their screens and each screen's elements. For
    /// application A with screen S holding element E the output is "# Applications", "A:", "  #
    /// Screens", "- S:", "    # Elements", "  - E", one per line.
    /// </summary>
    private async Task<string> ExtractObjectDefinitions(CancellationToken cancellationToken)
    {   
        if (_objectBrowserWorkflowService is null)
            return string.Empty;

        var localSource = _objectBrowserWorkflowService.GetLocalSource();
        // A null parent requests the top-level objects, which are the applications; later calls
        // pass the parent object to descend one level.
        var applications = await _objectBrowserWorkflowService.GetObjectsAsync(localSource, null, cancellationToken, false);
        if (applications == null)
            return string.Empty;

        var sb = new System.Text.StringBuilder();
        if (applications.Any())
        {
            sb.AppendLine("# Applications");
        }

        foreach (var application in applications)
        {
            sb.AppendLine($"{application.Name}:");
            var applicationCategories = await _objectBrowserWorkflowService.GetObjectsAsync(localSource, application, cancellationToken, false);
            // Only the first category of each application is searched for screens. An application
            // with no categories is listed without screens.
            if (applicationCategories?.Any() != true)
                continue;
            var screens = await _objectBrowserWorkflowService.GetObjectsAsync(localSource, applicationCategories[0], cancellationToken, false);
            if (screens.Any())
            {
                sb.AppendLine("  # Screens");
            }

            foreach (var screen in screens)
            {
                sb.AppendLine($"- {screen.Name}:");
                var elements = await _objectBrowserWorkflowService.GetObjectsAsync(localSource, screen, cancellationToken, false);
                if (elements.Any())
                {
                    sb.AppendLine("    # Elements");
                }

                foreach (var element in elements)
                {
                    sb.AppendLine($"  - {element.Name}");
                }
            }
        }

        return sb.ToString();
    }

    private async Task InsertCode(IEditorDocument document, CodeGenerationOptions options, CodeGenerationChanges? changes)
    {
        var text = document.CurrentSnapshot.GetText();

        // The generated code goes in at the offset; for variables panel sources the refinement
        // comment is inserted at the same offset afterwards, which places it above the code.
        text = text.Insert(options.Offset, changes.GeneratedCode);

        if (options.Source is CodeGenerationRequestSource.VariablesPanel or CodeGenerationRequestSource.VariablesPanelRefine)
        {
            text = text.Insert(options.Offset, GetRefinementComment(options.PromptText));
        }

        // The combined text is reparsed so the later edits work on a tree that contains the
        // generated code.
        SyntaxNode syntaxNode = await CSharpSyntaxTree.ParseText(text).GetRootAsync();

        if (options.Source is CodeGenerationRequestSource.Lightbulb)
        {
            // For lightbulb requests the offset sits just past the comment prefix, so stepping
            // back by the prefix length lands inside the comment holding the prompt, which is then
            // replaced by the refinement comment. First throws if no trivia covers that position.
            var triviaOffset = options.Offset - CandidateExtensions.CommentPrefix.Length;
            var vb= syntaxNode.DescendantTrivia().First(trivia => trivia.Span.Contains(triviaOffset));
            var newLB = SyntaxFactory.Comment(GetRefinementComment(options.PromptText));
            syntaxNode = syntaxNode.ReplaceTrivia(vb, newLB);
        }

        if (options.Source is CodeGenerationRequestSource.Action)
        {
            // For action requests, comments in the new method or type that are equivalent to
            // comments already in the original one are replaced with line feeds, so only comments
            // that came with the generated code remain.
            if (_containingMethod != null)
            {
                var lastMethod = syntaxNode.DescendantNodes().OfType<MethodDeclarationSyntax>().LastOrDefault(syntax => syntax.Span.IntersectsWith(options.Offset));
                syntaxNode = syntaxNode.ReplaceTrivia(GetNestedTrivia(lastMethod!, _containingMethod), (_, _) => SyntaxFactory.LineFeed);
            }
            else if (_containingObject != null)
            {
                var lastObject = syntaxNode.DescendantNodes().OfType<BaseTypeDeclarationSyntax>().LastOrDefault(syntax => syntax.Span.IntersectsWith(options.Offset));
                syntaxNode = syntaxNode.ReplaceTrivia(GetNestedTrivia(lastObject!, _containingObject), (_, _) => SyntaxFactory.LineFeed);

            }
        }

        if (changes.AdditionalMembers is not null || changes.AdditionalClasses is not null)
        {
            syntaxNode = AddChanges(changes, syntaxNode);
        }

        // Usings are added without duplicates, and the whole document is replaced with
        // whitespace-normalized text (four-space indent, CRLF), so formatting across the entire
        // file is rewritten, not only near the insertion.
        var updatedCompilationUnitSyntax = ((CompilationUnitSyntax) syntaxNode).AddUsingsUnique(changes.AdditionalUsingDirectives);
        var edit = document.CreateTextChange(TextChangeTypes.Replace, null);
        edit.ReplaceText(document.CurrentSnapshot.TextRange, updatedCompilationUnitSyntax.NormalizeWhitespace("    ", "\r\n").ToFullString());
        edit.Apply();

        CodedWorkflowsProjectUtilities.DelayParseDocument(document);
    }

    private SyntaxNode AddChanges(CodeGenerationChanges codeGenerationChanges, SyntaxNode syntaxNode)
    {
        // Looks up the type at the offset again in the updated tree, because nodes from the
        // original parse do not belong to it. With no such type or no parent, the tree is returned
        // unchanged and additional classes are dropped as well.
        var lastObject = syntaxNode.DescendantNodes().OfType<BaseTypeDeclarationSyntax>().LastOrDefault(syntax => syntax.Span.IntersectsWith(_options.Offset));
        var lastObjectParent = lastObject?.Parent;
        if (lastObjectParent is null)
        {
            return syntaxNode;
        }

        var updatedObjectParent = lastObjectParent;
        // When members are added, the type's members are sorted and the new type node is swapped
        // into its parent.
        if (lastObject.TryAddMembers(codeGenerationChanges.AdditionalMembers, out var updatedLastObject))
        {
            updatedLastObject = updatedLastObject!.SortMembers();
            updatedObjectParent = lastObjectParent.ReplaceNode(lastObject, updatedLastObject);
        }

        // Additional classes are applied to the parent node, beside the target type, even when no
        // members were added.
        updatedObjectParent = updatedObjectParent.WithMembers(codeGenerationChanges.AdditionalClasses);
        // lastObjectParent was taken from syntaxNode itself, so ReplaceNode can locate it in this
        // tree.
        syntaxNode = syntaxNode.ReplaceNode(lastObjectParent, updatedObjectParent);

        return syntaxNode;
    }
    
    /// <summary>
    /// Return the non-empty comment "trivia" within the <paramref name="node"/> that also appears within <paramref name="other"/>
    /// </summary>
    internal static IEnumerable<SyntaxTrivia> GetNestedTrivia(SyntaxNode node, SyntaxNode other)
    {
        // Equivalence is checked with Roslyn's IsEquivalentTo against every comment nested in the
        // other node, so an identical comment in a different place still counts as a match.
        return node
            .GetNestedTrivia()
            .Where(trivia => trivia.IsKind(SyntaxKind.MultiLineCommentTrivia) || trivia.IsKind(SyntaxKind.SingleLineCommentTrivia))
            .Where(trivia => !trivia.ToString().Replace(" ", "").Replace("\n", "").IsNullOrEmpty())
            .Where(trivia => other.GetNestedTrivia().Any(otherTrivia => otherTrivia.IsEquivalentTo(trivia)));
    }
    
    
    internal static string GetRefinementComment(string text)
    {
        // Starts with a localized prefix line, then puts each prompt line behind "// "; prompt
        // "a\nb" gives "// <prefix>\n// a\n// b\n". Splitting on '\n' alone leaves any '\r' at the
        // end of each line.
        string comment = "// " + LocalizationResources.strings.CodeGeneartion_Prefix + "\n";
        return text.Split('\n').Aggregate(comment, (acc, line) => acc + "// " + line + "\n");
    }
}
