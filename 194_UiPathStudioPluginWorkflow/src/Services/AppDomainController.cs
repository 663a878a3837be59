/*
 * Owns at most one child application domain at a time: it builds that domain's container, loads
 * the requested assemblies into it, starts a service host inside it and later tears both down.
 * CreateAppDomain builds or reuses a staged container on a worker thread. SetupAppDomain then sets
 * the culture, runs workflow migration, sets up the host, publishes it through ServiceHost and
 * ChildAppDomainCreated, and applies patches last. UnloadAppDomain reverses this: it removes
 * patches, raises ChildAppDomainUnloading, disposes host and container, and clears both properties
 * so a new domain can be created. GetService forwards to the current host and returns the default
 * value while there is none.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Models;
using UiPath.Studio;
using UiPath.Studio.App.Activity;
using UiPath.Studio.Shared.Assemblies;
using UiPath.Studio.App.Logging;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Contracts.Profile;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Migration;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class AppDomainController : IAppDomainController
    {
        private readonly IAppDomainContainerManager _containerManager;
        /// <summary>
        /// Passed into every host's setup arguments.
        /// </summary>
        private readonly ProfileProxy _profileProxy;
        private readonly IPatchService _patcher;
        private readonly Theme _theme;
        public event EventHandler ChildAppDomainCreated;
        public event EventHandler ChildAppDomainUnloading;
        /// <summary>
        /// This becomes true as soon as the container is assigned, before the host is set up, so
        /// ServiceHost can still be null while this is true.
        /// </summary>
        public bool IsChildAppDomainCreated => ChildAppDomainContainer != null;
        public IServiceHost ServiceHost { get; private set; }
        public IAppDomainContainer ChildAppDomainContainer { get; private set; }

        public AppDomainController(IAppDomainContainerManager containerManager, ProfileProxy profileProxy, IThemeService themeService, IPatchService patcher)
        {
            _containerManager = containerManager;
            _profileProxy = profileProxy;
            // CurrentTheme is read once here, and this value is what each later CreateAppDomain
            // hands to its host.
            _theme = themeService.CurrentTheme;
            _patcher = patcher;
        }
        /// <summary>
        /// Throws InvalidOperationException if a domain already exists, so UnloadAppDomain must run
        /// between two creations. The container is assigned before setup, so if SetupAppDomain
        /// throws, the controller still reports a created domain until UnloadAppDomain clears it.
        /// </summary>
        public async Task CreateAppDomain(AppDomainArgs args)
        {
            if (IsChildAppDomainCreated)
            {
                throw new InvalidOperationException(string.Format(ExceptionMessages.ExistingAppDomain, nameof(ChildAppDomainContainer)));
            }
            ChildAppDomainContainer = await CreateContainer(args.AssemblyPaths);
            var appDomainArgs = new AppDomainServiceHostArgs(_profileProxy, _theme, ChildAppDomainContainer.AssemblyContainer, args.ProjectProfile, args.ExpressionLanguage, args.TargetFramework);
            await SetupAppDomain(appDomainArgs);
        }

        /// <summary>
        /// Runs on a thread-pool thread. A staged container that the manager returns for these
        /// paths is used as is; otherwise any staged one is cleared and a fresh container is
        /// created and loaded.
        /// </summary>
        private async Task<IAppDomainContainer> CreateContainer(string[] assemblyPaths)
        {
            return await Task.Run(async () =>
            {
                var staged = _containerManager.GetStaged(assemblyPaths);
                if (staged != null)
                {
                    return staged;
                }

                _containerManager.ClearStaged();

                var container = await _containerManager.Create();
                var results = container.AssemblyContainer.LoadAssemblies(assemblyPaths);

                // Any Outdated result discards the first container and loads a new one with only
                // the successful paths. For example, results Success, Outdated, Ignored give one
                // warning for the second path and reload only the first.
                if (results.Any(r => r.ResultType == AssemblyLoadResultType.Outdated))
                {

                    container.Dispose();
                    container = await _containerManager.Create();

                    // Warns for every result that is neither Success nor Ignored, including
                    // Outdated.
                    foreach (var invalidAssemblies in results.Where(a => a.ResultType != AssemblyLoadResultType.Success && a.ResultType != AssemblyLoadResultType.Ignored))
                    {
                        OutputLogger.WriteMessage(new LogEventArgs(DateTime.Now, string.Format(strings.FailedToLoadAssembly, invalidAssemblies.Path), LogLevel.Warn));
                    }

                    var validAssemblies = results.Where(r => r.ResultType == AssemblyLoadResultType.Success).Select(r => r.Path).ToArray();
                    container.AssemblyContainer.LoadAssemblies(validAssemblies);
                }

                return container;
            });
        }

        private async Task SetupAppDomain(AppDomainServiceHostArgs appDomainArgs)
        {
            var host = ChildAppDomainContainer.CreateHost();
            var cultureName = AppDomain.CurrentDomain.GetCulture();
            // CreateHost may return null; every host call uses ?., so a null host skips setup
            // while ServiceHost becomes null and the created event still fires.
            host?.TrySetCulture(cultureName);
            // Perform migration before a plugin's appdomain is initialised.
            WorkflowMigrator.Migrate();
            // Setup runs on a worker thread and must finish before ServiceHost is published.
            await Task.Run(() => host?.Setup(appDomainArgs));
            ServiceHost = host;
            // ServiceHost is set first so that event handlers can already call GetService.
            OnChildAppDomainCreated();
            // Runs only after created handlers return; patches are applied after that.
            await Task.Run(() => host?.OnCrossDomainConnectionEstablished());
            _patcher.ApplyPatches();
        }

        public void UnloadAppDomain()
        {
            // Runs on every call, even when no domain exists.
            _patcher.RemovePatches();
            if (ChildAppDomainContainer == null)
            {
                return;
            }

            OnChildAppDomainUnloading();

            // A failure while disposing is traced and not rethrown, so both properties are still
            // cleared below.
            try
            {
                ServiceHost?.Dispose();
                ChildAppDomainContainer.Dispose();
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }

            ServiceHost = null;
            ChildAppDomainContainer = null;
        }

        public void Dispose()
        {
            UnloadAppDomain();
        }

        public TService GetService<TService>()
        {
            // Returns default(TService) while no host exists, so reference services come back
            // null.
            var result = ServiceHost != null ? ServiceHost.GetService<TService>() : default;
            return result;
        }

        private void OnChildAppDomainCreated()
        {
            ChildAppDomainCreated?.Invoke(this, EventArgs.Empty);
        }

        private void OnChildAppDomainUnloading()
        {
            // A throwing handler is traced so that unloading still goes on.
            try
            {
                ChildAppDomainUnloading?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
            }
        }
    }
}
