/*
 * Compiles the coded-workflow syntax trees with Roslyn into an in-memory assembly and loads it
 * into a fresh collectible load context. CompileAsync first waits, with a 10_000 timeout, for the
 * syntax service to publish a core library; the AssemblyPublishedChanged handler signals this
 * through a task source. On timeout it returns false without compiling. CompileInternal refreshes
 * the metadata references when the project assembly list changes and emits the image. On success
 * it swaps the new assembly into the shared DesignTimeAssemblyCompilationCache, moves the
 * repository registration from the old assembly to the new one, and calls the caller's callback
 * with both. Failures are written to the output logger.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Reflection;
using System.Reflection.PortableExecutable;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Threading.Tasks;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using IOPath = System.IO.Path;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using UiPath.Executor.Debugger.Client.Utils;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Models;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CSharp.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Services.DesignBuild
{
    using LogLevel = UiPath.Models.LogLevel;
    using LocalizationResources = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;

    /// <summary>
    /// Used to compile the script from the CS file.
    /// Roslyn is used for compilation.
    /// </summary>
    internal class DesignTimeCompilerService : IDesignTimeCompilerService
    {
        private readonly ISyntaxService _syntaxService;
        private readonly ICollectibleAssemblyRepository _collectableAssemblyRepository;
        private readonly IOutputLoggerService _outputLoggerService;
        private readonly IFileSystem _fileSystem;
        private readonly IProjectWrapper _projectWrapper;
        /// <summary>
        /// Roslyn references for the project assemblies that MetadataHelper could resolve; only
        /// SaveAssembliesReferences rebuilds this list.
        /// </summary>
        private readonly List<MetadataReference> _assemblyReferences = new();
        /// <summary>
        /// The assembly names the references were last built from, compared in order to detect a
        /// change.
        /// </summary>
        private string[] _referencedAssemblyNames = Array.Empty<string>();
        /// <summary>
        /// Kept apart from the cache's Assembly, which a failed emit sets to null. This field
        /// survives that, so the next success can still unregister the previous assembly and pass
        /// it to the callback.
        /// </summary>
        private Assembly _lastBuiltAssembly;
        /// <summary>
        /// Completed once a core library shows up among the syntax service's assemblies;
        /// TrySetResult makes repeated signals harmless.
        /// </summary>
        private readonly TaskCompletionSource<bool> _waitForCoreAssembliesTaskSource = new();

        public DesignTimeAssemblyCompilationCache AssemblyCompilationCache { get; }

        public DesignTimeCompilerService(
            ISyntaxService syntaxService,
            ICollectibleAssemblyRepository collectableAssemblyRepository,
            IOutputLoggerService outputLoggerService,
            IFileSystem fileSystem,
            IProjectWrapper projectWrapper)
        {
            _syntaxService = syntaxService;
            _collectableAssemblyRepository = collectableAssemblyRepository;
            _outputLoggerService = outputLoggerService;
            _fileSystem = fileSystem;
            _projectWrapper = projectWrapper;
            // Hooks the publish event that completes the core-assembly wait CompileAsync depends
            // on.
            syntaxService.AssemblyPublishedChanged += SyntaxService_AssemblyPublishedChanged;
            AssemblyCompilationCache = new DesignTimeAssemblyCompilationCache();
        }

        public async Task<bool> CompileAsync(
            List<SourceSyntaxTree> syntaxTrees,
            Func<Assembly, Assembly, Task> onSuccessfulCompilation)
        {
            // Compilation is deferred until a core library has been published. A timeout returns
            // false and leaves IsDirty unchanged.
            var loadedAssemblies = await _waitForCoreAssembliesTaskSource.Task.TryWaitWithTimeoutAsync(10_000);
            if (loadedAssemblies.IsTimeout)
            {
                return false;
            }

            await CompileInternal(syntaxTrees, onSuccessfulCompilation);
            // Cleared even when the emit failed or an exception occurred, because CompileInternal
            // catches everything. HasErrors records emit failures.
            AssemblyCompilationCache.IsDirty = false;
            return true;
        }

        /// <summary>
        /// Builds a Release-optimized DLL named after the project. References are matched with
        /// desktop .NET Framework assembly identity rules.
        /// </summary>
        private Compilation GetCompilation(IEnumerable<SyntaxTree> trees)
        {
            var compilationOptions = new CSharpCompilationOptions(outputKind: OutputKind.DynamicallyLinkedLibrary, optimizationLevel: OptimizationLevel.Release)
                .WithAssemblyIdentityComparer(DesktopAssemblyIdentityComparer.Default);

            return CSharpCompilation.Create(GenerateAssemblyName())
                .WithOptions(compilationOptions)
                .AddReferences(_assemblyReferences)
                .AddSyntaxTrees(trees);
        }

        /// <summary>
        /// On success the order of steps matters. The old assembly is unregistered before the new
        /// one is registered. The stream is rewound twice, because both the load and the metadata
        /// read consume it from the start. The old AssemblyMetadata is disposed before it is
        /// replaced. The callback receives (previous, new), where previous is null on the first
        /// successful build.
        /// </summary>
        private async Task CompileInternal(List<SourceSyntaxTree> syntaxTrees, Func<Assembly, Assembly, Task> onSuccessfulCompilation)
        {
            var stream = new MemoryStream();
            try
            {
                // References are rebuilt when the set of assemblies known to the syntax service
                // differs from the one they were last built from, or some could not be resolved.
                SaveAssembliesReferences();

                var result = GetCompilation(syntaxTrees.Select(t => t.SyntaxTree)).Emit(stream);

                if (result.Success)
                {
                    // Emit leaves the stream positioned at its end, so it is rewound for the load
                    // context to read the whole image.
                    stream.Position = 0;

                    if (LoadAssemblyFromStream(stream, out var assemblyToLoad))
                    {
                        var localItemAssembly = _lastBuiltAssembly;
                        if (localItemAssembly != null)
                        {
                            _collectableAssemblyRepository.UnregisterLocalAssembly(localItemAssembly);
                        }

                        // Swap the pointer
                        AssemblyCompilationCache.Assembly = assemblyToLoad;
                        _lastBuiltAssembly = assemblyToLoad;
                        _collectableAssemblyRepository.RegisterLocalAssembly(AssemblyCompilationCache.Assembly);

                        // Rewound again because loading consumed the stream. PrefetchEntireImage
                        // reads the whole image into memory, so the metadata stays usable after
                        // the stream is disposed in finally.
                        stream.Position = 0;
                        AssemblyCompilationCache.AssemblyMetadata?.Dispose();
                        AssemblyCompilationCache.AssemblyMetadata = AssemblyMetadata.CreateFromStream(stream, PEStreamOptions.PrefetchEntireImage);
                        AssemblyCompilationCache.AssemblyMetadataReferences = new PortableExecutableReference[] { AssemblyCompilationCache.AssemblyMetadata.GetReference() };
                        AssemblyCompilationCache.LastSuccesfullyCompiled = DateTime.Now;
                        AssemblyCompilationCache.HasErrors = false;

                        await onSuccessfulCompilation(localItemAssembly, assemblyToLoad);
                        _outputLoggerService.Log(new LogEventArgs(DateTime.Now, LocalizationResources.DesignTimeCompilerService_DesignCompile_FinishedSuccessfully, LogLevel.Info));
                    }
                    else
                    {
                        // A load failure only logs. HasErrors, the repository registration and
                        // _lastBuiltAssembly keep their earlier values.
                        _outputLoggerService.Log(new LogEventArgs(DateTime.Now, LocalizationResources.DesignTimeCompilerService_DesignCompile_Errors, LogLevel.Error)
                        {
                            FormattedMessage = LocalizationResources.DesignTimeCompilerService_DesignCompile_AssemblyLoadFailure
                        });
                    }
                }
                else
                {
                    // An emit failure clears the cache's assembly, but not _lastBuiltAssembly or
                    // its registration.
                    AssemblyCompilationCache.HasErrors = true;
                    AssemblyCompilationCache.Assembly = null;
                    var projectPath = _projectWrapper.GetProjectPath();
                    // Maps each tree back to its file path so diagnostics can name the file;
                    // ToDictionary needs every tree to be distinct.
                    var syntaxTreeCache = syntaxTrees.ToDictionary(t => t.SyntaxTree, t => t.Path);
                    // Each diagnostic becomes one line made of the id, an optional path and the
                    // message, for example "CS0103 (Main.cs): The name 'x' does not exist in the
                    // current context".
                    var errorMessage = string.Join(Environment.NewLine, result.Diagnostics.Select(error =>
                        error.Id + GetCodePath(syntaxTreeCache, projectPath, error) + ": " + error.GetMessage()));

                    _outputLoggerService.Log(new LogEventArgs(DateTime.Now, LocalizationResources.DesignTimeCompilerService_DesignCompile_Errors, LogLevel.Error)
                    {
                        FormattedMessage = errorMessage
                    });
                }
            }
            catch (Exception ex)
            {
                // Every exception, including one thrown by the callback, is only traced, and
                // CompileAsync still returns true.
                ExceptionMethods.Trace(ex);
            }
            finally
            {
                stream.Dispose();
            }
        }

        /// <summary>
        /// Returns an empty string for a diagnostic with no source location or with a tree missing
        /// from the map. Otherwise returns the tree's path in parentheses with a leading space,
        /// made relative to the project when the path is rooted.
        /// </summary>
        private string GetCodePath(
            Dictionary<SyntaxTree, string> syntaxTreeMap,
            string projectPath,
            Diagnostic error)
        {
            if (error.Location == Microsoft.CodeAnalysis.Location.None || error.Location.SourceTree == null)
            {
                return string.Empty;
            }

            if (!syntaxTreeMap.TryGetValue(error.Location.SourceTree, out var treePath))
            {
                return string.Empty;
            }

            var location = IOPath.IsPathRooted(treePath)
                ? treePath.MakeRelative(projectPath)
                : treePath;

            return $" ({location.EnforcePrimaryDirectorySeparator()})";
        }

        /// <summary>
        /// Unloads the previous collectible context on every attempt, even one that then fails to
        /// load. Any exception during loading yields false with assembly set to null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool LoadAssemblyFromStream(MemoryStream stream, out Assembly assembly)
        {
            assembly = null;

            try
            {
                AssemblyCompilationCache.AssemblyContext?.Unload();
                // The GUID suffix gives each new load context a distinct name.
                AssemblyCompilationCache.AssemblyContext = new AssemblyLoadContext($"CodedWorkflowsAssemblyContext{Guid.NewGuid()}", isCollectible: true);
                assembly = AssemblyCompilationCache.AssemblyContext.LoadFromStream(stream);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces each character that is invalid in a file name with '_'. For example, a project
        /// named A/B gives the assembly name A_B.Core.
        /// </summary>
        private string GenerateAssemblyName()
        {
            var assemblyPath = _projectWrapper.GetProjectName() + ".Core";
            var invalidChars = _fileSystem.Path.GetInvalidFileNameChars();

            for (int i = 0; i < invalidChars.Length; i++)
            {
                assemblyPath = assemblyPath.Replace(invalidChars[i], '_');
            }

            return assemblyPath;
        }

        /// <summary>
        /// Skips the rebuild when the names match in the same order and there is at least one
        /// reference per name. Unresolved names come back null and are filtered out, which leaves
        /// the count short, so the next compile tries to resolve them again.
        /// </summary>
        private void SaveAssembliesReferences()
        {
            var assemblyNames = ProjectAssemblies.Select(assembly => assembly.Name).ToArray();
            if (assemblyNames.SequenceEqual(_referencedAssemblyNames) && _assemblyReferences.Count >= assemblyNames.Length)
            {
                return;
            }

            _referencedAssemblyNames = assemblyNames;

            _assemblyReferences.Clear();
            _assemblyReferences.AddRange(MetadataHelper.GetMetadataReferences(assemblyNames).Where(x => x != null));
        }

        private void SyntaxService_AssemblyPublishedChanged(object sender, EventArgs e)
        {
            // do this check only after the syntax service assemblies are populated
            if (sender is ISyntaxService syntaxService)
            {
                // A sender that is not an ISyntaxService is ignored. Either System.Private.CoreLib
                // or mscorlib counts as the core library.
                if (syntaxService.ProjectAssemblies.Any(x => x.Name == "System.Private.CoreLib" || x.Name == "mscorlib"))
                {
                    _waitForCoreAssembliesTaskSource.TrySetResult(true);
                }
            }
        }

        private IEnumerable<IBinaryAssembly> ProjectAssemblies =>
                            _syntaxService.ProjectAssemblies;
    }
}
