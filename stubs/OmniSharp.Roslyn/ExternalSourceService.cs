// Stand-in for the language server's external-source services (OmniSharp.Roslyn, not served
// here): the source of a symbol that only metadata holds is shown as C# declarations.
using System.Collections.Concurrent;
using System.Composition;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;

namespace OmniSharp.Roslyn
{
    public interface IExternalSourceService
    {
        Task<(Document document, string documentPath)> GetAndAddExternalSymbolDocument(Project project, ISymbol symbol, CancellationToken cancellationToken);

        Task<Location> GetExternalSymbolLocation(ISymbol symbol, Document metadataDocument, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Writes the top-level type that holds a metadata symbol as C# declarations without bodies
    /// (its visible members, nested types included) into a document named
    /// "$metadata$/Project/{project}/Assembly/{assembly}/Symbol/{namespace}/{type}.cs", kept in a
    /// project of its own with the asking project's references.
    /// </summary>
    [Export(typeof(IExternalSourceService)), Shared]
    public class MetadataExternalSourceService : IExternalSourceService
    {
        private static readonly SymbolDisplayFormat MemberFormat = new(
            globalNamespaceStyle: SymbolDisplayGlobalNamespaceStyle.Omitted,
            typeQualificationStyle: SymbolDisplayTypeQualificationStyle.NameAndContainingTypesAndNamespaces,
            genericsOptions: SymbolDisplayGenericsOptions.IncludeTypeParameters,
            memberOptions: SymbolDisplayMemberOptions.IncludeAccessibility | SymbolDisplayMemberOptions.IncludeModifiers | SymbolDisplayMemberOptions.IncludeType
                           | SymbolDisplayMemberOptions.IncludeParameters | SymbolDisplayMemberOptions.IncludeRef | SymbolDisplayMemberOptions.IncludeConstantValue,
            kindOptions: SymbolDisplayKindOptions.IncludeMemberKeyword,
            propertyStyle: SymbolDisplayPropertyStyle.ShowReadWriteDescriptor,
            parameterOptions: SymbolDisplayParameterOptions.IncludeType | SymbolDisplayParameterOptions.IncludeName | SymbolDisplayParameterOptions.IncludeParamsRefOut
                              | SymbolDisplayParameterOptions.IncludeDefaultValue | SymbolDisplayParameterOptions.IncludeExtensionThis,
            miscellaneousOptions: SymbolDisplayMiscellaneousOptions.UseSpecialTypes | SymbolDisplayMiscellaneousOptions.EscapeKeywordIdentifiers);

        private readonly OmniSharpWorkspace _workspace;
        private readonly ConcurrentDictionary<string, DocumentId> _documents = new();

        [ImportingConstructor]
        public MetadataExternalSourceService(OmniSharpWorkspace workspace)
        {
            _workspace = workspace;
        }

        public Task<(Document document, string documentPath)> GetAndAddExternalSymbolDocument(Project project, ISymbol symbol, CancellationToken cancellationToken)
        {
            var type = symbol as INamedTypeSymbol ?? symbol.ContainingType;
            while (type?.ContainingType != null)
            {
                type = type.ContainingType;
            }

            if (type == null)
            {
                return Task.FromResult<(Document, string)>((null, null));
            }

            var symbolPath = type.ToDisplayString(SymbolDisplayFormat.FullyQualifiedFormat.WithGlobalNamespaceStyle(SymbolDisplayGlobalNamespaceStyle.Omitted)
                .WithGenericsOptions(SymbolDisplayGenericsOptions.None)).Replace('.', '/');
            var path = $"$metadata$/Project/{project.Name.Replace(".csproj", string.Empty)}/Assembly/{type.ContainingAssembly.Name}/Symbol/{symbolPath}.cs";

            var documentId = _documents.GetOrAdd(path, _ =>
            {
                var projectId = ProjectId.CreateNewId(path);
                _workspace.AddProject(ProjectInfo.Create(projectId, VersionStamp.Create(), path, type.ContainingAssembly.Name + ".MetadataAsSource", LanguageNames.CSharp,
                    compilationOptions: project.CompilationOptions, parseOptions: project.ParseOptions, metadataReferences: project.MetadataReferences));
                return _workspace.AddDocument(projectId, path, SourceText.From(Declarations(type)));
            });

            return Task.FromResult((_workspace.CurrentSolution.GetDocument(documentId), path));
        }

        /// <summary>
        /// Where the document declares the symbol (matched by documentation id); the start of the
        /// document when it doesn't.
        /// </summary>
        public async Task<Location> GetExternalSymbolLocation(ISymbol symbol, Document metadataDocument, CancellationToken cancellationToken = default)
        {
            var root = await metadataDocument.GetSyntaxRootAsync(cancellationToken);
            var model = await metadataDocument.GetSemanticModelAsync(cancellationToken);
            var id = symbol.OriginalDefinition.GetDocumentationCommentId();

            var declared = root.DescendantNodes()
                .Select(node => model.GetDeclaredSymbol(node, cancellationToken))
                .FirstOrDefault(s => s != null && s.GetDocumentationCommentId() == id);

            return declared?.Locations.FirstOrDefault(l => l.IsInSource) ?? Location.Create(root.SyntaxTree, new TextSpan(0, 0));
        }

        private static string Declarations(INamedTypeSymbol type)
        {
            var text = new StringBuilder();
            var indent = string.Empty;
            if (!type.ContainingNamespace.IsGlobalNamespace)
            {
                text.AppendLine($"namespace {type.ContainingNamespace.ToDisplayString()}").AppendLine("{");
                indent = "    ";
            }

            AppendType(text, type, indent);
            if (!type.ContainingNamespace.IsGlobalNamespace)
            {
                text.AppendLine("}");
            }

            return text.ToString();
        }

        private static void AppendType(StringBuilder text, INamedTypeSymbol type, string indent)
        {
            var accessibility = SyntaxFacts.GetText(type.DeclaredAccessibility);
            if (type.TypeKind == TypeKind.Delegate)
            {
                var invoke = type.DelegateInvokeMethod;
                text.AppendLine($"{indent}{accessibility} delegate {invoke.ReturnType.ToDisplayString(MemberFormat)} {type.Name}({string.Join(", ", invoke.Parameters.Select(p => p.ToDisplayString(MemberFormat)))});");
                return;
            }

            var keyword = type.TypeKind switch
            {
                TypeKind.Interface => "interface",
                TypeKind.Struct => "struct",
                TypeKind.Enum => "enum",
                _ => type.IsStatic ? "static class" : type.IsAbstract ? "abstract class" : type.IsSealed ? "sealed class" : "class"
            };
            var bases = (type.TypeKind == TypeKind.Class && type.BaseType?.SpecialType == SpecialType.None ? new[] { type.BaseType } : new INamedTypeSymbol[0])
                .Concat(type.TypeKind == TypeKind.Enum ? new INamedTypeSymbol[0] : type.Interfaces)
                .Select(b => b.ToDisplayString(MemberFormat)).ToList();
            var name = type.ToDisplayString(SymbolDisplayFormat.MinimallyQualifiedFormat.WithGenericsOptions(SymbolDisplayGenericsOptions.IncludeTypeParameters));
            text.AppendLine($"{indent}{accessibility} {keyword} {name}{(bases.Count > 0 ? " : " + string.Join(", ", bases) : string.Empty)}");
            text.AppendLine(indent + "{");

            foreach (var member in type.GetMembers().Where(m => !m.IsImplicitlyDeclared && m.DeclaredAccessibility is Accessibility.Public or Accessibility.Protected or Accessibility.ProtectedOrInternal))
            {
                var memberIndent = indent + "    ";
                switch (member)
                {
                    case INamedTypeSymbol nested:
                        AppendType(text, nested, memberIndent);
                        break;
                    case IFieldSymbol field when type.TypeKind == TypeKind.Enum:
                        text.AppendLine($"{memberIndent}{field.Name} = {field.ConstantValue},");
                        break;
                    case IMethodSymbol method when method.MethodKind is MethodKind.PropertyGet or MethodKind.PropertySet or MethodKind.EventAdd or MethodKind.EventRemove or MethodKind.StaticConstructor:
                        break;
                    case IPropertySymbol:
                        text.AppendLine(memberIndent + member.ToDisplayString(MemberFormat));
                        break;
                    default:
                        text.AppendLine(memberIndent + member.ToDisplayString(MemberFormat) + ";");
                        break;
                }
            }

            text.AppendLine(indent + "}");
        }
    }
}
