/*
 * Keeps a path-keyed cache of stub syntax trees for the project's C# files. In each stub, bodies
 * and expression bodies become throws of System.NotImplementedException and initializers are
 * removed, so mostly declarations remain. Initialize must run first: it stores the project and
 * language version and fills the cache from rooted source paths. GetSyntaxTrees reuses clean
 * cached trees, reparses missing or dirty ones, and returns the set sorted by path with a combined
 * hash. Add, Remove and MarkDirty keep the cache in step with file changes, and a dirty entry is
 * rebuilt on the next GetSyntaxTrees call.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Languages.DotNet;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Utility;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using UiPath.NuGet;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Services.DesignBuild;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;
using UiPath.Studio.Shared;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.DesignBuild
{
    internal class DesignTimeCodeBuilderService : IDesignTimeCodeBuilderService
    {
        private readonly IFileSystem _fileSystem;
        private LanguageVersion _languageVersion;
        /// <summary>
        /// Keyed by source path using PathComparer.OrdinalIgnoreCase. It is written from parallel
        /// loops in Initialize and GetSyntaxTrees, hence the concurrent dictionary.
        /// </summary>
        private ConcurrentDictionary<string, SourceSyntaxTree> _syntaxTreeCache { get; set; } = new ConcurrentDictionary<string, SourceSyntaxTree>(PathComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Null until Initialize runs; while it is null, GetSyntaxTrees returns (null, null).
        /// </summary>
        private IProjectAssembly _projectAssembly;

        public DesignTimeCodeBuilderService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public (IEnumerable<SourceSyntaxTree>, int?) GetSyntaxTrees()
        {
            if (_projectAssembly == null)
            {
                return (null, null);
            }

            var sources = _projectAssembly.SourceFiles.Where(x=>x.Key.IsCompilableCodeFile()).ToArray();
            var codeReferences = new ConcurrentBag<SourceSyntaxTree>();

            // Both elements are null here as well, so callers get the same result as from an
            // uninitialized service.
            if (!sources.Any() || (sources.Length == 1 && Path.GetFileName(sources[0].Key) == "CodedWorkflow.cs"))
            {
                return (null, null);
            }
            

            // The body runs on several threads at once, so results go into a ConcurrentBag whose
            // order is arbitrary. Files missing on disk or not ending in .cs are skipped and left
            // out of the result.
            Parallel.ForEach(sources, source =>
            {
                if (!IsSourceValid(source.Key))
                    return;

                // A cached tree that is not dirty is reused without reading the file again.
                if (_syntaxTreeCache.TryGetValue(source.Key, out var cachedTree) && !cachedTree.IsDirty)
                {
                    codeReferences.Add(cachedTree);
                    return;
                }

                // Dirty or uncached files are read and stubbed again. The new entry has IsDirty
                // false and overwrites any old one.
                var (compiledTree, syntaxHash) = TryCreateSyntaxTreeFromSource(_fileSystem.File.SafeReadAllText(source.Key));
                var sourceTree = new SourceSyntaxTree(source.Key, false, syntaxHash, compiledTree);
                _syntaxTreeCache[source.Key] = sourceTree;
                codeReferences.Add(sourceTree);
            });


            // Sorting by path fixes the order fed to the hash combiner, so the order does not
            // depend on which thread finished first.
            var syntaxTrees = codeReferences.OrderBy(r => r.Path).ToArray();
            var hash = 0;
            foreach (var syntaxTree in syntaxTrees)
            {
                // Each tree contributes the hash of its stub text, or 0 if stubbing failed.
                hash = HashCodeCombiner.Combine(hash, syntaxTree.DesignCodeHash);
            }

            return (syntaxTrees, hash);
        }

        /// <summary>
        /// Must be called before GetSyntaxTrees. Only rooted paths are parsed here. TryAdd leaves
        /// any entry already in the cache untouched, so calling this again does not refresh
        /// existing trees.
        /// </summary>
        public void Initialize(IProjectAssembly projectAssembly, LanguageVersion languageVersion)
        {
            _languageVersion = languageVersion;
            _projectAssembly = projectAssembly;
            Parallel.ForEach(projectAssembly.SourceFiles.Where(f => _fileSystem.Path.IsPathRooted(f.Key)).ToArray(), @file =>
            {
                var(compiledTree, syntaxHash) = TryCreateSyntaxTreeFromSource(_fileSystem.File.SafeReadAllText(@file.Key));
                _syntaxTreeCache.TryAdd(file.Key, new SourceSyntaxTree(file.Key, false, syntaxHash, compiledTree));
            });
        }

        public bool IsIncludedInCompilation(string sourcePath)
        {
            // True for any cached path, including entries created by Add.
            return _syntaxTreeCache.ContainsKey(sourcePath);
        }

        public bool IsSourceFile(string sourcePath)
        {
            // Null or empty paths are rejected. Otherwise only the .cs extension counts, and the
            // file is not checked for existence.
            return !string.IsNullOrEmpty(sourcePath) && IsCodeFile(sourcePath);
        }

        public bool Remove(string sourcePath)
        {
            return _syntaxTreeCache.TryRemove(sourcePath, out _);
        }

        public bool Add(string sourcePath)
        {
            // Returns false without replacing anything when the path is already cached.
            return _syntaxTreeCache.TryAdd(sourcePath, new SourceSyntaxTree(sourcePath));
        }
        
        public bool MarkDirty(string sourcePath)
        {
            // Returns false for unknown paths. A marked entry is rebuilt by the next
            // GetSyntaxTrees call.
            if (_syntaxTreeCache.TryGetValue(sourcePath, out var tree))
            {
                tree.IsDirty = true;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Parses the source with the configured language version and returns a stub tree plus the
        /// hash of its text. On any exception, the unmodified parse is returned with hash 0.
        /// </summary>
        private (SyntaxTree, int) TryCreateSyntaxTreeFromSource(string sourceCode)
        {
            var syntaxTree = CSharpSyntaxTree.ParseText(sourceCode,
                new CSharpParseOptions(_languageVersion));
            
            try
            {
                var root = syntaxTree.GetRoot();

                // Both nodes render as throw new System.NotImplementedException() with four-space
                // indentation and CRLF line endings.
                var throwStatement = SyntaxFactory
                    .ThrowStatement(
                        SyntaxFactory.ObjectCreationExpression(
                            SyntaxFactory.QualifiedName( SyntaxFactory.IdentifierName("System"),
                                SyntaxFactory.IdentifierName("NotImplementedException"))).WithArgumentList(
                            SyntaxFactory.ArgumentList())).NormalizeWhitespace(indentation: "    ", eol: "\r\n");

                var throwExpression = SyntaxFactory
                    .ThrowExpression(
                        SyntaxFactory.ObjectCreationExpression(SyntaxFactory.QualifiedName(
                            SyntaxFactory.IdentifierName("System"),
                            SyntaxFactory.IdentifierName("NotImplementedException"))).WithArgumentList(
                            SyntaxFactory.ArgumentList())).NormalizeWhitespace(indentation: "    ", eol: "\r\n");

                // Expression bodies are stubbed first, so int Get() => 5; becomes int Get() =>
                // throw new System.NotImplementedException();.
                var arrowsReplacedRoot = root
                    .ReplaceNodes(
                        root.DescendantNodes()
                            .OfType<ArrowExpressionClauseSyntax>(),
                        (oldNode, _) => oldNode.WithExpression(throwExpression));

                // Then block bodies of methods, constructors, operators and destructors are
                // replaced. For example, void Run() { DoWork(); } becomes void Run() { throw new
                // System.NotImplementedException(); }.
                var modifiedRoot = arrowsReplacedRoot
                    .ReplaceNodes(
                        arrowsReplacedRoot.DescendantNodes()
                            .OfType<BaseMethodDeclarationSyntax>(),
                        (oldNode, _) =>
                        {
                            //If there is an arrow expression, it will be handled by the previous ReplaceNodes
                            if (oldNode.DescendantNodes().OfType<ArrowExpressionClauseSyntax>().Any())
                            {
                                return oldNode;
                            }

                            // Extern, interface, abstract and bodiless partial methods have no body to
                            // replace and keep their declaration.
                            if (oldNode.Body == null || oldNode.Modifiers.Any(modifier  => modifier.IsKind(SyntaxKind.ExternKeyword)))
                            {
                                return oldNode;
                            }

                            if (oldNode.Parent?.IsKind(SyntaxKind.InterfaceDeclaration) == true)
                            {
                                return oldNode;
                            }

                            if (oldNode.Parent is ImplicitArrayCreationExpressionSyntax)
                            {
                                return oldNode;
                            }
                            return oldNode.WithBody(SyntaxFactory.Block(throwStatement));
                        });

                // Initializer expressions are removed together with their trivia, unless their
                // parent is an implicit array creation such as new[] { 1, 2 }.
                foreach (var initializer in modifiedRoot.DescendantNodes().OfType<InitializerExpressionSyntax>().ToList())
                {
                    if (!(initializer.Parent is ImplicitArrayCreationExpressionSyntax))
                    {
                        modifiedRoot = modifiedRoot.RemoveNode(initializer, SyntaxRemoveOptions.KeepNoTrivia);
                    }
                }

                // Any block still left, such as a property accessor body, is replaced by the throw
                // block. The result is then reparsed from its text, so the returned tree is built
                // fresh from the stub source.
                var stubTree = CSharpSyntaxTree.ParseText(modifiedRoot
                    .ReplaceNodes(
                        modifiedRoot.DescendantNodes()
                            .OfType<BlockSyntax>(),
                        (oldNode, _) => SyntaxFactory.Block(throwStatement))
                    .ToString());
                return (stubTree, CodeFileHasher.HashCodeFileContent(stubTree.ToString()));
            }
            catch (Exception ex)
            {
                ex.Trace();
            }

            return (syntaxTree, 0);
        }

        private bool IsSourceValid(string path)
        {
            // Unlike IsSourceFile, this also requires the file to exist on disk.
            return _fileSystem.File.Exists(path) && IsCodeFile(path);
        }

        private bool IsCodeFile(string path)
        {
            return _fileSystem.Path.GetExtension(path) == ".cs";
        }
    }
}
