/*
 * Builds Roslyn syntax trees for the project's C# files from declarations, not from their text:
 * each type becomes a signature-only stub whose method and property bodies throw
 * NotImplementedException. Initialize must run first, since it stores the project and language
 * version and fills the path-keyed cache in parallel. GetSyntaxTrees then walks the project's
 * source files, reusing clean cache entries and rebuilding the rest. MarkDirty, Add and Remove let
 * callers keep the cache in step with edits; the private CreateCode overloads, Build* helpers and
 * Usings assemble the stub text that CreateProgram wraps in namespaces and using directives.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.Extensions;
using File = System.IO.File;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.DesignBuild
{
    internal class DesignTimeCodeBuilderService : IDesignTimeCodeBuilderService
    {
        /// <summary>
        /// Line separator used throughout the generated stub text.
        /// </summary>
        private static readonly string Endl = Environment.NewLine;
        private readonly IFileSystem _fileSystem;
        /// <summary>
        /// Set only by Initialize and used for every parse, so GetSyntaxTrees depends on Initialize
        /// having run.
        /// </summary>
        private LanguageVersion _languageVersion;
        private IProjectAssembly _projectAssembly;

        /// <summary>
        /// Keyed by source file path. It is a concurrent dictionary because Initialize writes to it
        /// from Parallel.ForEach.
        /// </summary>
        private ConcurrentDictionary<string, SourceSyntaxTree> _syntaxTreeCache { get; set; } = new();

        public DesignTimeCodeBuilderService(IFileSystem fileSystem)
        {
            this._fileSystem = fileSystem;
        }

        public List<SourceSyntaxTree> GetSyntaxTrees()
        {
            var list = new List<SourceSyntaxTree>();
            // ToList takes a snapshot of the source files before walking them.
            foreach (var file in _projectAssembly.SourceFiles.ToList())
            {
                // Files that no longer exist on disk or are not .cs files are skipped and left out
                // of the result.
                if (!IsSourceValid(file.Key))
                {
                    continue;
                }

                // A cached tree is reused only while not flagged by MarkDirty; any other entry is
                // rebuilt.
                if (_syntaxTreeCache.TryGetValue(file.Key, out var cache) && !cache.IsDirty)
                {
                    list.Add(cache);
                    continue;
                }

                var syntaxTree = TryCreateSyntaxTreeFromSource(file);
                var sourceSyntaxTree = new SourceSyntaxTree(file.Key, false, syntaxTree);

                // Overwrites any existing or dirty entry, so paths missing from the cache are
                // added here as well.
                _syntaxTreeCache[file.Key] = new SourceSyntaxTree(file.Key, false, syntaxTree);
                list.Add(sourceSyntaxTree);
            }

            return list;
        }

        public void Initialize(IProjectAssembly projectAssembly, LanguageVersion languageVersion)
        {
            _languageVersion = languageVersion;
            _projectAssembly = projectAssembly;

            // Only rooted paths are parsed here, and TryAdd keeps any entry that already exists
            // for a path.
            Parallel.ForEach(
                projectAssembly.SourceFiles
                    .Where(f => _fileSystem.Path.IsPathRooted(f.Key))
                    .ToArray(), file =>
                {
                    var syntaxTree = TryCreateSyntaxTreeFromSource(file);
                    _syntaxTreeCache.TryAdd(file.Key, new SourceSyntaxTree(file.Key, false, syntaxTree));
                });
        }

        /// <summary>
        /// A path counts as included as long as it has a cache entry, whether or not that entry is
        /// dirty.
        /// </summary>
        public bool IsIncludedInCompilation(string sourcePath) => _syntaxTreeCache.ContainsKey(sourcePath);
        public bool IsSourceFile(string sourcePath) => !string.IsNullOrEmpty(sourcePath) && IsCodeFile(sourcePath);

        public bool Remove(string sourcePath) => _syntaxTreeCache.TryRemove(sourcePath, out _);

        /// <summary>
        /// TryAdd returns false and keeps the existing entry when the path is already tracked.
        /// </summary>
        public bool Add(string sourcePath) => _syntaxTreeCache.TryAdd(sourcePath, new SourceSyntaxTree(sourcePath));

        /// <summary>
        /// Returns false for untracked paths; otherwise the flag makes the next GetSyntaxTrees call
        /// rebuild that file's tree.
        /// </summary>
        public bool MarkDirty(string sourcePath)
        {
            if (_syntaxTreeCache.TryGetValue(sourcePath, out var tree))
            {
                tree.IsDirty = true;
                return true;
            }

            return false;
        }

        private SyntaxTree TryCreateSyntaxTreeFromSource(ISourceFile source) => CSharpSyntaxTree.ParseText(CreateProgram(source), new CSharpParseOptions(_languageVersion));

        /// <summary>
        /// Pass one groups nested type stubs under their declaring type's qualified name. Pass two
        /// emits each top-level type wrapped in its namespace and splices the matching nested stubs
        /// into its body.
        /// </summary>
        private static string CreateProgram(ISourceFile source)
        {
            var sb = new StringBuilder();
            var codeDecl = new StringBuilder();
            var nested = new Dictionary<string, List<string>>();
            var usings = new HashSet<string>();

            foreach (var typeDefinition in source.TypeDefinitions)
            {
                if (!typeDefinition.IsNested) continue;

                var typeName = typeDefinition.DeclaringType.QualifiedName.ToString();
                if (!nested.ContainsKey(typeName))
                {
                    nested.Add(typeName, new List<string>());
                }

                nested[typeName].Add(CreateCode(typeDefinition));
                usings.UnionWith(Usings(typeDefinition));
            }

            foreach (var typeDefinition in source.TypeDefinitions)
            {
                if (typeDefinition.IsNested) continue;

                var decl = CreateCode(typeDefinition);
                if (nested.ContainsKey(typeDefinition.QualifiedName.ToString()))
                {
                    codeDecl.Clear();
                    // Trims trailing whitespace and closing braces so the nested declarations can
                    // be appended before one new closing brace.
                    decl = decl.Trim().Trim('}');

                    codeDecl.Append(decl);

                    foreach (var nest in nested[typeDefinition.QualifiedName.ToString()])
                    {
                        codeDecl.Append(nest);
                        codeDecl.AppendLine();
                    }

                    codeDecl.Append('}');

                    sb.Append(typeDefinition.Namespace.WrapNamespace(codeDecl.ToString()));
                    sb.AppendLine();
                }
                else
                {
                    sb.Append(typeDefinition.Namespace.WrapNamespace(decl));
                    sb.AppendLine();
                }

                usings.UnionWith(Usings(typeDefinition));
            }

            // Falls back to reading using lines from the file itself only when the type
            // definitions yielded none.
            if (usings.Count == 0)
                CodedWorkflowsUtilities.ReadUsingsLine(source.Key, usings);

            // The set ignores duplicates, so this adds nothing when the file already imports
            // System.
            usings.Add("using System;");

            // Output is the using directives, one per line, followed by the namespace-wrapped
            // declarations.
            return string.Join(Endl, usings) + Endl + sb;
        }

        /// <summary>
        /// Concatenates the type's modifier, kind, name and base-type fragments into a header, then
        /// places the member stubs inside braces.
        /// </summary>
        private static string CreateCode(ITypeDefinition typeDef)
        {
            return
                $"{typeDef.Access()}{typeDef.IsStatic()}{typeDef.Abstract()}{typeDef.Sealed()}{typeDef.Kind()}{typeDef.TypeName()}{typeDef.BaseTypes.BaseType()}{{{Endl}{Endl}" +
                $"{CreateCode(typeDef.Members)}" + "}";
        }

        /// <summary>
        /// Only members whose access passes IsValid are emitted. The three kind checks are
        /// disjoint, so each member gets at most one stub, and other kinds add only blank lines.
        /// </summary>
        private static string CreateCode(ITypeMemberDefinitionCollection? typeMemberDefinitionCollection)
        {
            if (typeMemberDefinitionCollection is null)
                return string.Empty;

            var sb = new StringBuilder();
            {
                foreach (var typeMemberDefinition in typeMemberDefinitionCollection)
                {
                    string code = string.Empty;

                    if (typeMemberDefinition.Access.IsValid())
                    {
                        switch (typeMemberDefinition.Kind)
                        {
                            case TypeMemberDefinitionKind.Method:
                            case TypeMemberDefinitionKind.Constructor:
                                code = BuildMethodCode(typeMemberDefinition);
                                break;
                        }

                        switch (typeMemberDefinition.Kind)
                        {
                            case TypeMemberDefinitionKind.Event:
                            case TypeMemberDefinitionKind.Field:
                                // Enum members are written as bare names followed by a comma
                                // instead of typed field declarations.
                                if (typeMemberDefinition.DeclaringType.Kind == TypeDefinitionKind.Enum)
                                {
                                    code = $"{typeMemberDefinition.TypeName()},{Endl}";
                                }
                                else
                                {
                                    code = BuildEventOrField(typeMemberDefinition);
                                }
                                break;
                        }

                        if (typeMemberDefinition.Kind == TypeMemberDefinitionKind.Property)
                        {
                            code = BuildProperty(typeMemberDefinition);
                        }

                        sb.Append(code);
                        sb.AppendLine();
                        sb.AppendLine();
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Parameters are renamed by position, so the stub needs no original names. Two parameters
        /// of types T1 and T2 with no modifiers give "( T1 _0 , T2 _1 )"; a null or empty
        /// collection gives "()".
        /// </summary>
        private static string CreateCode(IParameterDefinitionCollection? parameters)
        {
            if (parameters is null || parameters.Count == 0)
                return "()";

            var paramStr = new StringBuilder();
            paramStr.Append('(');
            for (var index = 0; index < parameters.Count; index++)
            {
                // Only the last parameter has no trailing comma.
                var end = index != parameters.Count - 1 ? "," : "";
                paramStr.Append(
                    $"{parameters[index].IsExtensionParameter(index)}{parameters[index].IsRefParameter()}{parameters[index].IsOutParameter()} {parameters[index].Type.TypeName()} _{index} {end}");
            }

            return paramStr + ")";
        }

        /// <summary>
        /// A getter is emitted unless the property is write-only, and a setter unless it is
        /// read-only, each with its own accessor access and a throwing body.
        /// </summary>
        private static string ParsePropertyBody(ITypeMemberDefinition? typeMemberDefinition)
        {
            var accessors = new StringBuilder();
            if (!typeMemberDefinition.IsWriteOnly)
            {
                accessors.Append($" {typeMemberDefinition.PropertyAccess(false)} get {{ throw new System.NotImplementedException();}} {Endl}");
            }

            if (!typeMemberDefinition.IsReadOnly)
            {
                accessors.Append($" {typeMemberDefinition.PropertyAccess(true)} set {{ throw new System.NotImplementedException();}} {Endl}");
            }
            return accessors.ToString();
        }

        /// <summary>
        /// Reads the using directives of the namespace declaration at the type's first source
        /// location; a type with no source locations contributes none.
        /// </summary>
        private static ISet<string> Usings(ITypeDefinition? typeDefinition)
        {
            var usings = new HashSet<string>();
            if (typeDefinition.SourceFileLocations.Count == 0)
                return usings;

            var firstLocation = typeDefinition.SourceFileLocations[0];
            var namespaceDeclaration = typeDefinition.GetNamespaceDeclaration(firstLocation);
            foreach (var usingDirective in namespaceDeclaration.UsingDirectives)
            {
                usings.Add($"using {usingDirective.Name};");
            }

            return usings;
        }

        /// <summary>
        /// The body only throws, so the stub parses as a complete method while keeping just the
        /// signature.
        /// </summary>
        private static string BuildMethodCode(ITypeMemberDefinition typeMemberDefinition)
        {
            var sb = new StringBuilder();
            sb.Append(typeMemberDefinition.Obsolete());
            sb.Append(typeMemberDefinition.Access.Access());
            sb.Append(typeMemberDefinition.IsAsync());
            sb.Append(typeMemberDefinition.Static());
            sb.Append(typeMemberDefinition.Abstract());
            sb.Append(typeMemberDefinition.Virtual());
            sb.Append($"{typeMemberDefinition.ReturnType()} {typeMemberDefinition.TypeName()}");
            sb.Append(CreateCode(typeMemberDefinition.Parameters));
            sb.Append($"{{{Endl} throw new System.NotImplementedException(); {Endl}}}");

            return sb.ToString();
        }

        /// <summary>
        /// Events and fields are emitted as declarations ending in a semicolon, with no
        /// initializer.
        /// </summary>
        private static string BuildEventOrField(ITypeMemberDefinition typeMemberDefinition)
        {
            var sb = new StringBuilder();
            sb.Append(typeMemberDefinition.Obsolete());
            sb.Append(typeMemberDefinition.Access.Access());
            sb.Append(typeMemberDefinition.Static());
            sb.Append(typeMemberDefinition.Event());
            sb.Append(typeMemberDefinition.Abstract());
            sb.Append(typeMemberDefinition.Virtual());
            sb.Append($"{typeMemberDefinition.ReturnType()} {typeMemberDefinition.TypeName()}");
            sb.Append($";{Endl}");

            return sb.ToString();
        }

        private static string BuildProperty(ITypeMemberDefinition typeMemberDefinition)
        {
            var sb = new StringBuilder();
            sb.Append(typeMemberDefinition.Obsolete());
            sb.Append(typeMemberDefinition.Access.Access());
            sb.Append(typeMemberDefinition.Static());
            sb.Append(typeMemberDefinition.Abstract());
            sb.Append(typeMemberDefinition.Virtual());
            sb.Append($"{typeMemberDefinition.ReturnType()} {typeMemberDefinition.TypeName()} {{{Endl}");
            sb.Append($"{ParsePropertyBody(typeMemberDefinition)}}}");

            return sb.ToString();
        }

        /// <summary>
        /// Checks existence through the injected file system abstraction rather than the real disk
        /// directly.
        /// </summary>
        private bool IsSourceValid(string path) => _fileSystem.File.Exists(path) && IsCodeFile(path);
        /// <summary>
        /// The extension is compared exactly, so only a lower-case ".cs" counts as a code file.
        /// </summary>
        private bool IsCodeFile(string path) => _fileSystem.Path.GetExtension(path) == ".cs";
    }
}
