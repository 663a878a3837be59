/*
 * Holds one OmniSharp-backed code analysis workspace for the current project and routes language
 * requests to it. InitializeForLanguage builds the workspace once, behind a semaphore and a double
 * check of the status. It loads the project, framework, platform and robot API assemblies, waits
 * for the project to initialize, attaches event forwarding, and then sets the status to Started
 * and raises OmnisharpStatusChanged. SendRequestAsync and the blocking SendRequest reach the
 * workspace only while the status is Started; otherwise they return default. When project
 * dependencies change, a background task recomputes the assembly list and applies the difference
 * as metadata reference additions and removals.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.CodeAnalysis;
using OmniSharp;
using static UiPath.Studio.Plugin.Workflow.CodedWorkflows.Analysis.Protocol.OmnisharpWireProtocol;
using UiPath.Studio.CodedWorkflow.Shared.Interfaces;
using UiPath.Studio.CodedWorkflows.Analyzer;
using UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows.Interfaces;
using UiPath.Studio.CodedWorkflows.Analyzer.NetCoreWindows.Models;
using UiPath.Studio.CodedWorkflows.Shared.Models.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Analysis;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Shared;
using UiPath.Shared.Events;
using UiPath.Shared.Threading;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.NetCoreWindows.Models;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Services.Analysis
{
    internal sealed class OmnisharpService : IOmnisharpService, IDisposable
    {
        private readonly IProjectAssemblyContainer _projectAssemblyContainer;
        private readonly IFileSystem _fileSystem;
        private readonly IProjectWrapper _projectWrapper;
        private readonly ICodedWorkflowDirectoryProviderService _codedWorkflowDirectoryProviderService;
        private readonly ISyntaxAssembliesService _syntaxAssembliesService;
        private readonly Func<ICodeGeneratorServiceRepository> _codeGeneratorServiceRepository;
        private readonly ISyntaxService _syntaxService;
        /// <summary>
        /// Used by SendRequest when the caller passes no timeout.
        /// </summary>
        public const int DefaultTimeoutSeconds = 1;

        public event EventHandler<OmnisharpStatusChangedEventArgs> OmnisharpStatusChanged;
        public event EventHandler<EventPacket> EventReceived;

        public event EventHandler<WorkspaceChangeEventArgs> WorkspaceChanged;

        /// <summary>
        /// Initial count of one, so it acts as a mutex around initialization; the finally block in
        /// InitializeForLanguage releases it.
        /// </summary>
        private readonly SemaphoreSlim _omnisharpInitializingLock = new SemaphoreSlim(1);

        public OmnisharpService(
            IFileSystem fileSystem,
            IProjectWrapper projectWrapper,
            IProjectAssemblyContainer projectAssemblyContainer,
            ICodedWorkflowDirectoryProviderService codedWorkflowDirectoryProviderService,
            ISyntaxAssembliesService syntaxAssembliesService,
            Func<ICodeGeneratorServiceRepository> codeGeneratorServiceRepository,
            ISyntaxService syntaxService)
        {
            _fileSystem = fileSystem;
            _projectWrapper = projectWrapper;
            _projectAssemblyContainer = projectAssemblyContainer;
            _codedWorkflowDirectoryProviderService = codedWorkflowDirectoryProviderService;
            _syntaxAssembliesService = syntaxAssembliesService;
            _codeGeneratorServiceRepository = codeGeneratorServiceRepository;
            _syntaxService = syntaxService;

            _projectWrapper.ProjectDependenciesChanged += ProjectDependenciesChanged;
            OmnisharpStatus = OmnisharpStatus.NotStarted;
        }

        private void ProjectDependenciesChanged(object sender, EventArgs e)
        {
            // Runs the reference update on the thread pool so the event raiser is not blocked;
            // exceptions are traced rather than rethrown.
            Task.Run(() => CSharpProjectAssemblyChanged(sender, e)).DoNotAwait(ex => ex.Trace());
        }

        public ICodeAnalyzerWorkspace Workspace { get; private set; }
        public OmnisharpStatus OmnisharpStatus { get; set; }

        /// <summary>
        /// Returns true only when this call completed initialization. It returns false if
        /// initialization has already started, finished or failed, or if it throws. Failed is not
        /// NotStarted, so a failed start is never retried through this method.
        /// </summary>
        public async Task<bool> InitializeForLanguage(string targetDirectory, string projectName, string languageName = "C#")
        {
            // Cheap check without the lock; the repeated check after WaitAsync catches a
            // concurrent caller that got the lock first and already changed the status.
            if (OmnisharpStatus is not OmnisharpStatus.NotStarted)
            {
                return false;
            }
            try
            {
                await _omnisharpInitializingLock.WaitAsync();
                if (OmnisharpStatus is not OmnisharpStatus.NotStarted)
                {
                    return false;
                }

                // Workspace is assigned before the later awaits, so after a failure it can be
                // non-null while the status is Failed; the send methods still refuse because the
                // status is not Started.
                Workspace = CodeAnalyzerWorkspace.CreateWorkspace(new CodeAnalyzerOptions { TargetDirectory = targetDirectory, AnalysisStrategy = AnalysisStrategy.Omnisharp }, _codeGeneratorServiceRepository(), _projectWrapper);
                var assemblies = await GetLanguageAssembliesAsync(languageName);
                await Workspace.AddProjectToWorkspace(projectName, assemblies, new AddProjectOptions
                {
                    LanguageName = languageName,
                    CreateSourceLinkProject = true,
                    DiscoverDocuments = true
                });
                // Event handlers are attached only after project initialization has finished.
                await Workspace.WaitForProjectInitialization();
                Workspace.EventReceived += Workspace_OnEventReceived;
                Workspace.WorkspaceChanged += InternalWorkspace_WorkspaceChanged;
                // Fire-and-forget; initialization does not wait for the syntax service to receive
                // the assemblies.
                this.SyncronizeActiproWithOmnisharpAssemblies(assemblies);

                StartCleanupTask();
                // The status becomes Started last, and only then do SendRequest and
                // SendRequestAsync begin forwarding requests.
                UpdateAndNotifySubscribers(OmnisharpStatus.Started, projectName);
            }
            catch (Exception e)
            {
                e.Trace();
                UpdateAndNotifySubscribers(OmnisharpStatus.Failed, projectName);
                return false;
            }
            finally
            {
                _omnisharpInitializingLock.Release();
            }

            return true;
        }

        private void SyncronizeActiproWithOmnisharpAssemblies(string[] omnisharpAssemblies)
        {
            Task.Run(async () =>
            {
                // Each path's full assembly name is read from the file, and only assemblies the
                // syntax service has not loaded are loaded with LoadFrom and added.
                var assembliesToAdd = omnisharpAssemblies.Where(x => !_syntaxService.IsAssemblyLoaded(System.Reflection.AssemblyName.GetAssemblyName(x).FullName))
                    .Select(System.Reflection.Assembly.LoadFrom).ToList();
                await _syntaxService.AddAssemblyReferences(assembliesToAdd);
            }).DoNotAwait();
        }
        
        public void UpdateAndNotifySubscribers(OmnisharpStatus status, string projectName = null)
        {
            // With no name given, it falls back to the first project of the current solution,
            // which requires Workspace to be set.
            projectName ??= Workspace.InternalWorkspace.CurrentSolution.Projects.FirstOrDefault()?.Name;
            OmnisharpStatus = status;
            // The event always reports the language as "C#".
            OmnisharpStatusChanged.SafeInvoke(this, new OmnisharpStatusChangedEventArgs(projectName, "C#", OmnisharpStatus));
        }

        private void InternalWorkspace_WorkspaceChanged(object sender, WorkspaceChangeEventArgs e)
        {
            WorkspaceChanged.SafeInvoke(this, e);
        }

        private void Workspace_OnEventReceived(object sender, EventPacket e)
        {
            EventReceived.SafeInvoke(this, e);
        }

        private void StartCleanupTask()
        {
            Task.Run(() =>
            {
                // Deletes files in the source symbols directory whose last access time, in local
                // time, is more than seven days old.
                if (_fileSystem.Directory.Exists(Constants.OmnisharpSourceSymbols))
                {
                    foreach (var filename in _fileSystem.Directory.GetFiles(Constants.OmnisharpSourceSymbols))
                    {
                        var fileInfo = new FileInfo(filename);
                        var lastUseTime = fileInfo.LastAccessTime;
                        if (lastUseTime < DateTime.Now.AddDays(-7))
                        {
                            fileInfo.Delete();
                        }
                    }
                }
            }).DoNotAwait(ex => ex.Trace());
        }

        public Task<TResponse> SendRequestAsync<TRequest, TResponse>(string endpoint, TRequest request)
            where TRequest : IRequest
        {
            if (Workspace == null || !ShouldQueryOmnisharp)
            {
                // Returns an already completed task holding default, which is null for reference
                // types.
                return Task.FromResult(default(TResponse));
            }

            return Workspace.GetResponse<TRequest, TResponse>(endpoint, request);
        }

        /// <summary>
        /// Waits for the delay, then produces the fallback value; it is used as the losing side of
        /// the race in Timeout.
        /// </summary>
        internal static async Task<T> Delay<TRequest, TResponse, T>(TimeSpan delay, Func<T> fallbackMaker)
            where TRequest : IRequest
        {
            await Task.Delay(delay);
            return fallbackMaker();
        }

        internal static async Task<T> Timeout<TRequest, TResponse, T>(Task<T> task, TimeSpan timeout, Func<T> fallbackMaker)
            where TRequest : IRequest
        {
            // WhenAny completes with whichever task finishes first; the outer await yields that
            // task, and the inner await gives its value or rethrows its exception. The slower task
            // is not cancelled. For example, with a one-second timeout and a request that takes
            // three seconds, the fallback is returned after one second while the request keeps
            // running.
            return await await Task.WhenAny(task, Delay<TRequest, TResponse, T>(timeout, fallbackMaker));
        }

        /// <summary>
        /// Blocks the caller until a result, the timeout or an exception, and returns default in
        /// the last two cases.
        /// </summary>
        public TResponse SendRequest<TRequest, TResponse>(string endpoint, TRequest request, TimeSpan timeout = default, Task[] additionalTasks = null) where TRequest : IRequest
        {
            if (Workspace == null || !ShouldQueryOmnisharp)
            {
                return default;
            }

            // Because default(TimeSpan) is zero, passing TimeSpan.Zero also means the one-second
            // default.
            var taskTimeout = timeout == default ? TimeSpan.FromSeconds(DefaultTimeoutSeconds) : timeout;

            return Task.Run(async () =>
            {
                try
                {
                    // The request starts before additionalTasks are awaited, but the timeout clock
                    // starts only after they finish, so the total wait can exceed the timeout.
                    var resultTask = Workspace.GetResponse<TRequest, TResponse>(endpoint, request);
                    if (additionalTasks != null)
                    {
                        await Task.WhenAll(additionalTasks);
                    }

                    return await Timeout<TRequest, TResponse, TResponse>(resultTask, taskTimeout, () => default);
                }
                catch (Exception)
                {
                    // Any exception from the request or from additionalTasks is swallowed and
                    // turned into default.
                    return default;
                }
            }).ConfigureAwait(false).GetAwaiter().GetResult();
        }

        private bool ShouldQueryOmnisharp => OmnisharpStatus == OmnisharpStatus.Started;

        public void Dispose()
        {
            // Workspace is null until initialization begins.
            Workspace?.Dispose();
        }

        private async Task<string[]> GetLanguageAssembliesAsync(string languageName)
        {
            if (languageName == "C#")
            {
                return await GetCSharpLanguageAssembliesAsync();
            }

            // Thrown inside InitializeForLanguage's try block, so an unsupported language ends
            // with the status Failed.
            throw new NotSupportedException("Not supported language");
        }

        private async Task<string[]> GetCSharpLanguageAssembliesAsync()
        {
            // Assemblies under the design-time build directory are excluded by a path-prefix
            // check.
            var temporaryAssembliesPath = _codedWorkflowDirectoryProviderService.GetDesignTimeBuildDirectory(_projectWrapper.GetProjectPath());
            var robotApiAssemblies = await _syntaxAssembliesService.LoadAndReturnRobotApiDependencies();
            // Merges four sources of assembly paths, drops null locations and temporary build
            // outputs, and removes duplicates.
            return (await _projectAssemblyContainer.GetAssembliesAsync()).Select(x => x.Assembly.Location)
                .Union(_projectAssemblyContainer.FrameworkAssemblies)
                .Union(_projectAssemblyContainer.PlatformAssemblies.Select(x => x.Assembly.Location))
                .Union(robotApiAssemblies)
                .Where(location => location != null && !location.StartsWith(temporaryAssembliesPath))
                .Distinct()
                .ToArray();
        }

        private async Task CSharpProjectAssemblyChanged(object sender, EventArgs e)
        {
            // Dependency changes are ignored unless the workspace is running.
            if (OmnisharpStatus != OmnisharpStatus.Started)
            {
                return;
            }

            var proj = Workspace.GetProject(_projectWrapper.GetProjectName());
            if (proj == null)
            {
                return;
            }

            // The project's references in the current solution can differ from those on proj; both
            // are passed so the diff neither re-adds references already present nor removes ones
            // that are already gone.
            var currentMetadataReferences = Workspace.InternalWorkspace.CurrentSolution.GetProject(proj.Id).MetadataReferences.OfType<PortableExecutableReference>();
            var newAssemblies = await GetCSharpLanguageAssembliesAsync();
            var (assembliesToAdd, assembliesToRemove) = OmnisharpServiceUtilities.GetDiffAssemblyReferences(proj.MetadataReferences.OfType<PortableExecutableReference>(), newAssemblies, currentMetadataReferences);
            foreach (var a in assembliesToAdd)
            {
                // References are applied one by one to the live workspace.
                Workspace.InternalWorkspace.AddMetadataReference(proj.Id, a);
            }

            foreach (var a in assembliesToRemove)
            {
                Workspace.InternalWorkspace.RemoveMetadataReference(proj.Id, a);
            }
        }
    }
}
