/*
 * Wraps a remote workflow analyzer service behind a Studio project endpoint. A single-slot
 * semaphore serializes most calls to the analyzer, so initialization, filter refreshes, rule reads
 * and analysis requests run one at a time. Initialization starts the analyzer and loads project
 * assemblies and governance rule filters. If the analyzer is already running, only the filters are
 * refreshed. GetAssemblyPaths reads the assembly container, so SetAssemblyContainer or
 * LoadAssemblies must run before the first full initialization. RemoteException failures are
 * rethrown carrying only their message, and analyzer callbacks are forwarded to the endpoint's
 * proxy without awaiting.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Analyzer.Shared;
using UiPath.Analyzer.Shared.Args;
using UiPath.Shared;
using UiPath.Shared.Threading;
using UiPath.Studio.Analyzer.WorkflowAnalyzer.Proxy;
using UiPath.Analyzer.Shared.Service;
using UiPath.CoreIpc;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;
using UiPath.Studio.Shared.Assemblies;
using System.Threading;
using System;
using System.Reflection;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces;
using IProjectAssembly = UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces.IProjectAssembly;
using IProjectAssemblyContainer = UiPath.Studio.JitAssemblyCompiler.AssemblyManagement.Interfaces.IProjectAssemblyContainer;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer
{
    internal sealed class WorkflowAnalyzerService : 
        TwoWayProjectEndpointBase<IWorkflowAnalyzerShellEndpoint>,
        IWorkflowAnalyzerService
    {
        private readonly IAnalyzerService _analyzerService;
        /// <summary>
        /// Initial and maximum count of 1, so only one caller holds it at a time; Dispose releases
        /// its resources.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        private readonly IBrowsableAssemblyFilter _analyzerAssemblyFilter;
        private readonly IStudioAnalyzerCallback _analyzerCallback;
        private readonly ISettingsServiceWrapper _settingsService;
        private IProjectAssemblyContainer _projectAssemblyContainer;
        private ICollectibleAssemblyRepository _collectibleAssemblyRepository;
        /// <summary>
        /// Resolved on the first InitializeAsync that reads Value; later initializations reuse the
        /// same framework.
        /// </summary>
        private Lazy<UiPath.Shared.TargetFramework> _projectTargetFramework;
        private bool _isDisposed;

        public WorkflowAnalyzerService(
            IAnalyzerService analyzerService,
            IStudioAnalyzerCallback analyzerCallback,
            ISettingsServiceWrapper settingsService,
            IProjectWrapper project,
            ICollectibleAssemblyRepository collectibleAssemblyRepository,
            IBrowsableAssemblyFilter analyzerAssemblyFilter = null)
        {
            _analyzerService = analyzerService;
            _analyzerCallback = analyzerCallback;
            _settingsService = settingsService;
            _collectibleAssemblyRepository = collectibleAssemblyRepository;
            // These subscriptions stay in place until Shutdown removes them.
            analyzerCallback.JobCompletedHandler += StudioCallback_JobCompleted;
            analyzerCallback.OnProcessTerminated += StudioCallback_AnalyzerTerminated;
            _analyzerAssemblyFilter = analyzerAssemblyFilter;
            _projectTargetFramework = new Lazy<UiPath.Shared.TargetFramework>(project.GetTargetFramework);
        }

        public void Shutdown()
        {
            try
            {
                // Shutdown uses a blocking Wait, so the caller's thread stays blocked until any
                // in-flight guarded call releases the semaphore.
                _semaphore.Wait();
                _analyzerCallback.JobCompletedHandler -= StudioCallback_JobCompleted;
                _analyzerCallback.OnProcessTerminated -= StudioCallback_AnalyzerTerminated;
                _analyzerService.Shutdown();
            }
            catch (RemoteException ex)
            {
                // Only the message survives; the remote stack trace and exception type are lost to
                // callers.
                throw new Exception(ex.Message);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        public async Task<bool> CancelAll()
        {
            try
            {
                // CancelAll does not take the semaphore, so it reaches the analyzer even while an
                // analysis or initialization holds it.
                await _analyzerService.CancelAll();
                return true;
            }
            catch (RemoteException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        public async Task<bool> InitializeWorkflowAnalyzer(string projectFolder)
        {
            // An already initialized analyzer only gets a filter refresh; assemblies and the
            // additional rule folder are not reloaded.
            if (_analyzerService.IsInitialized)
            {
                return await UpdateRulesFiltersAsync();
            }

            return await InitializeAsync(() => _analyzerService.InitializeWorkflowAnalyzer(null), projectFolder);
        }

        public async Task<bool> RestartWorkflowAnalyzerProxy(string projectFolder)
        {
            // A restart always takes the full path, reloading assemblies, the rule folder and
            // filters even if the analyzer was initialized.
            return await InitializeAsync(() => _analyzerService.RestartWorkflowAnalyzerProxy(), projectFolder);

        }

        /// <summary>
        /// Runs under the semaphore in a fixed order: read settings, run initAction, gather
        /// assembly paths, fetch governance filters from the proxy, set the rule folder, then load
        /// assemblies with the filters. If initAction reports false, nothing is loaded and false is
        /// returned, with the finally block still releasing the semaphore.
        /// </summary>
        private async Task<bool> InitializeAsync(Func<Task<bool>> initAction, string projectFolder)
        {
            try
            {
                await _semaphore.WaitAsync();

                // If the plugin settings are null, a null path is passed on to
                // SetAdditionalRuleFolder.
                var additionalRulesPath = _settingsService.GetWorkflowPluginSettings()?.AdditionalAnalyzerRulePath;

                if (!await initAction())
                {
                    return false;
                }

                // A null result from GetAssemblyPaths becomes an empty set, so the analyzer is
                // sent an empty array instead.
                var assemblyPaths = GetAssemblyPaths() ?? new HashSet<string>();
                var filters = await _proxy.GetGovernanceRulesConfig();
                await _analyzerService.SetAdditionalRuleFolder(additionalRulesPath, _projectTargetFramework.Value.GetDescription());
                await _analyzerService.LoadAssembliesAndSetRuleFilters(projectFolder, assemblyPaths.ToArray(), filters);

                return true;

            }
            catch (RemoteException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private async Task<bool> UpdateRulesFiltersAsync()
        {
            try
            {
                await _semaphore.WaitAsync();

                // Pending jobs are cancelled before new filters are applied.
                await _analyzerService.CancelAll();
                var filtersSettings = await _proxy.GetGovernanceRulesConfig();
                await _analyzerService.UpdateRuleFilters(filtersSettings);

                return true;
            }
            catch (RemoteException ex)
            {
                throw new Exception(ex.Message);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private void StudioCallback_JobCompleted(object? sender, WorkItem e)
        {
            // If no proxy is connected, the completed item is dropped. DoNotAwait lets the handler
            // return without waiting on the remote call.
            _proxy?.OnJobCompleted(e).DoNotAwait();
        }

        private void StudioCallback_AnalyzerTerminated(object? sender, EventArgs e)
        {
            _proxy?.OnAnalyzerTerminated().DoNotAwait();
        }

        #region IAnalyzerService

        public Task<IReadOnlyCollection<ConfigurationEntry>> GetRulesAsync()
        {
            // Reading rules waits behind any running initialization or analysis. C# binds this
            // lambda to the non-generic overload, which behaves the same as the generic one.
            return RunUsingSemaphore(() => _analyzerService.GetRules());
        }

        public async Task<bool> SaveRulesAsync(IReadOnlyCollection<ConfigurationEntry> rules)
        {
            // Rules are pushed first and then persisted. Neither call takes the semaphore.
            try
            {
                await _analyzerService.UpdateRules(rules);
                await _analyzerService.SaveRules();
                return true;
            }
            catch (RemoteException re)
            {
                throw new Exception(re.Message);
            }
        }

        public async Task<bool> NotifyConfigurationChanged()
        {
            try
            {
                return await _analyzerService.NotifyConfigurationChanged();
            }
            catch (RemoteException ex)
            {    
                // Unlike the other wrappers here, this one rethrows as RecoverableException.
                throw new RecoverableException(ex.Message);
            }
        }

        public void SetAssemblyContainer(IProjectAssemblyContainer container)
        {
            // Replaces any earlier container; it is only read during the next full initialization.
            _projectAssemblyContainer = container;
        }

        public void LoadAssemblies(UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IAssemblyContainer container)
        {
            SetAssemblyContainer(new LoadedAssemblyContainer(container));
        }

        /// <summary>
        /// The assemblies of a loaded container as the analyzer takes them: each with the file it
        /// was loaded from; a container keeps no platform assemblies apart.
        /// </summary>
        private sealed class LoadedAssemblyContainer : IProjectAssemblyContainer
        {
            public LoadedAssemblyContainer(UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces.IAssemblyContainer container)
            {
                // Entries whose Assembly is null are skipped, so a container of three entries with
                // one null yields two.
                Assemblies = container.Assemblies
                    .Where(a => a.Assembly != null)
                    .Select(a => (IProjectAssembly)new LoadedAssembly(a.Assembly))
                    .ToList();
            }

            public IReadOnlyCollection<IProjectAssembly> Assemblies { get; }

            /// <summary>
            /// Always empty, so the union with PlatformAssemblies in GetAssemblyPaths adds nothing
            /// for a loaded container.
            /// </summary>
            public IReadOnlyCollection<IProjectAssembly> PlatformAssemblies { get; } = Array.Empty<IProjectAssembly>();
        }

        private sealed class LoadedAssembly : IProjectAssembly
        {
            public LoadedAssembly(Assembly assembly) => Assembly = assembly;

            public Assembly Assembly { get; }

            /// <summary>
            /// Dynamic assemblies have no file on disk, so their Path is null.
            /// </summary>
            public string Path => Assembly.IsDynamic ? null : Assembly.Location;
        }

        public Task<bool> AnalyzeFiles(ProjectWorkItem args)
        {
            return RunUsingSemaphore(() => _analyzerService.AnalyzeFiles(args));
        }

        public Task<bool> AnalyzeProjectDefinition(ProjectWorkItem args)
        {
            return RunUsingSemaphore(() => _analyzerService.AnalyzeProjectDefinition(args));
        }

        public Task<bool> AnalyzeProject(ProjectWorkItem args)
        {
            return RunUsingSemaphore(() => _analyzerService.AnalyzeProject(args));
        }

        /// <summary>
        /// Waits for the semaphore, runs the action and releases in finally whether it succeeds or
        /// throws. A RemoteException is replaced by a plain Exception with the inner exception's
        /// message when one exists, and otherwise its own.
        /// </summary>
        private async Task<T> RunUsingSemaphore<T>(Func<Task<T>> action)
        {
            try
            {
                await _semaphore.WaitAsync();
                return await action();
            }
            catch (RemoteException ex)
            {
                throw new Exception((ex?.InnerException ?? ex).Message);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        private async Task<IReadOnlyCollection<ConfigurationEntry>> RunUsingSemaphore(
            Func<Task<IReadOnlyCollection<ConfigurationEntry>>> action)
        {
            try
            {
                await _semaphore.WaitAsync();
                return await action();
            }
            catch (RemoteException ex)
            {
                throw new Exception((ex?.InnerException ?? ex).Message);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        #endregion

        /// <summary>
        /// Joins project and platform assemblies, keeps those the optional filter calls browsable
        /// (or all when there is no filter), and takes their paths. It then adds the locations of
        /// assemblies the collectible repository reports as referenced, with the set removing
        /// duplicates. For example, container paths {a, b} and referenced locations {b, c} give {a,
        /// b, c}.
        /// </summary>
        private HashSet<string>? GetAssemblyPaths()
        {
            var assemblies = _projectAssemblyContainer.Assemblies.Union(_projectAssemblyContainer.PlatformAssemblies);
            var browsableAssemblies = _analyzerAssemblyFilter?.GetBrowsableAssemblies(assemblies, a => a.Assembly) ?? assemblies;
            var referencedAssemblies = _collectibleAssemblyRepository.GetReferencedAssemblies().Select(x => x.Location);

            return browsableAssemblies.Select(t => t.Path).Union(referencedAssemblies).ToHashSet();
        }
        
        
        #region IDisposable

        private void Dispose(bool disposing)
        {
            // Repeated calls return here, so the semaphore is disposed at most once.
            if (_isDisposed)
            {
                return;
            }
            if (disposing)
            {
                // Event subscriptions are not detached here; Shutdown removes them.
                _semaphore.Dispose();
            }
            _isDisposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
        
    }
}
