/*
 * Keeps out-of-process project containers ready per target framework. A container for the
 * last-used framework is started in the background, so opening a project can take an already
 * initialized process instead of launching one. Create takes the preloaded task, or starts one if
 * none exists, waits for it, and saves the framework in plugin settings so the next preload
 * targets it. Initialize and the project-opened event trigger preloading, and both share a
 * one-slot semaphore with Create around the preloaded dictionary. One staged container can also be
 * held with the assembly paths it was built for. Service proxy registrations are recorded and
 * replayed on every new container before it initializes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Threading;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.App.Profile;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Project.Contracts.Ipc;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using System.Diagnostics;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    public sealed class ProjectProcessContainerManager : IProjectProcessContainerManager, IDisposable, IRegisterServiceProxy
    {
        /// <summary>
        /// Preloading is off for console profiles. This flag controls the event subscription,
        /// ShouldPreload and the settings write.
        /// </summary>
        public bool PreloadEnabled => !ProfileKeys.IsConsole(_profile);

        private readonly Func<TargetFramework, Studio.Ipc.Shared.Interfaces.IProjectProcessContainer> _containerFactory;
        private readonly IProfileSnapshotService _snapshotService;
        private readonly IThemeService _themeService;
        private readonly IProfile _profile;
        private readonly ISettingsService _settingsService;
        private readonly IPerformanceLog _performanceLog;

        private Studio.Ipc.Shared.Interfaces.IProjectProcessContainer _staged;
        private HashSet<string> _assembliesPaths;
        /// <summary>
        /// Holds one pending or finished container task per framework. Create removes the task when
        /// it hands it out, so each preloaded container is returned at most once.
        /// </summary>
        private readonly Dictionary<TargetFramework, Task<Studio.Ipc.Shared.Interfaces.IProjectProcessContainer>> _preloaded;
        /// <summary>
        /// Has a count of one, so it works as an async mutex around _preloaded in Create and
        /// Initialize.
        /// </summary>
        private readonly SemaphoreSlim _asyncLock;
        private bool _isDisposed = false;
        /// <summary>
        /// Registrations are stored as closures so they can be applied to containers created later.
        /// A registration added after a container was created does not reach that container.
        /// </summary>
        private readonly List<Action<IProcessContainer>> _serviceRegistrations = new List<Action<IProcessContainer>>();

        public ProjectProcessContainerManager(Func<TargetFramework, Studio.Ipc.Shared.Interfaces.IProjectProcessContainer> containerFactory, IProfileSnapshotService snapshotService, IThemeService themeService, 
            IProfile profile, IProjectService projectService, ISettingsService settingsService, IPerformanceLog performanceLog)
        {
            _asyncLock = new SemaphoreSlim(1, 1);

            _containerFactory = containerFactory;
            _snapshotService = snapshotService;
            _themeService = themeService;
            _profile = profile;
            _settingsService = settingsService;
            _performanceLog = performanceLog;
            _preloaded = new Dictionary<TargetFramework, Task<Studio.Ipc.Shared.Interfaces.IProjectProcessContainer>>();

            if (PreloadEnabled)
            {
                projectService.ProjectOpenSecondStageCompleted += OnProjectOpened;
            }
        }

        public async Task<Studio.Ipc.Shared.Interfaces.IProjectProcessContainer> Create(TargetFramework targetFramework, CancellationToken ct = default)
        {
            using var _ = _performanceLog.GetLog(KnownPerformanceLogs.ProjectOpen).TrackInterval(targetFramework.ToString(), "InCreateContainer");
            await _asyncLock.WaitAsync(ct);

            try
            {
                // With no preload, one is started now under the lock. Either way the task is then
                // removed, so a later call for the same framework starts a fresh process.
                if (!_preloaded.TryGetValue(targetFramework, out var result))
                {
                    _performanceLog.GetLog(KnownPerformanceLogs.ProjectOpen).AddEvent(message: $"Process not preloaded: {targetFramework.ToString()}");
                    SetPreloaded(targetFramework);
                }
                _preloaded.Remove(targetFramework, out result);

                // The await happens while the lock is held, so concurrent Create calls queue
                // behind this container's startup.
                Studio.Ipc.Shared.Interfaces.IProjectProcessContainer process = await result;
                // A null container, or one without a process id, is reported as cancellation
                // rather than returned.
                if (process?.ProcessId == null)
                {
                    throw new OperationCanceledException();
                }

                // Saving the framework makes the next ShouldPreload match it. After Create for a
                // framework other than the stored one, later preloads switch to that framework.
                SetLastUsedTargetFramework(targetFramework);

                return process;
            }
            finally
            {
                _asyncLock.Release();
            }
        }

        private bool ShouldPreload(TargetFramework targetFramework)
            => PreloadEnabled && targetFramework.ToString() == GetLastUsedTargetFramework();

        private string GetLastUsedTargetFramework()
        {
            var pluginSettings = _settingsService.GetSettingObject<WorkflowPluginSettings>();
            var tf = pluginSettings.PreloadTargetFramework;
            // An empty or whitespace setting falls back to "Legacy". So with nothing stored, only
            // a framework whose ToString gives "Legacy" is preloaded.
            return string.IsNullOrWhiteSpace(tf) ? "Legacy" : tf;
        }

        private void SetLastUsedTargetFramework(TargetFramework targetFramework)
        {
            if (!PreloadEnabled)
                return;

            var pluginSettings = _settingsService.GetSettingObject<WorkflowPluginSettings>();
            var tf = targetFramework.ToString();
            // The settings write is skipped when the value is unchanged.
            if(pluginSettings.PreloadTargetFramework == tf)
                return;

            pluginSettings.PreloadTargetFramework = tf;
            _settingsService.SetSettingObject(pluginSettings);
        }

        public void Initialize(TargetFramework targetFramework)
        {
            // Only the last-used framework is preloaded here. Other frameworks are started on
            // demand by Create.
            if (ShouldPreload(targetFramework))
            {
                try
                {
                    _asyncLock.Wait();
                    // A second request for the same framework is logged and ignored, keeping the
                    // existing preload.
                    if (_preloaded.ContainsKey(targetFramework))
                    {
                        Trace.TraceWarning("A process is already preloaded for the target framework " + targetFramework.ToString());
                        return;
                    }

                    SetPreloaded(targetFramework);
                }
                finally
                {
                    _asyncLock.Release();
                }
            }
        }

        /// <summary>
        /// The task is stored at once, before the container exists. The factory, registrations and
        /// Initialize run on the thread pool, and a failure in any of them surfaces when the task
        /// is awaited in Create or read in Dispose.
        /// </summary>
        private void SetPreloaded(TargetFramework targetFramework) => _preloaded[targetFramework] = Task.Run(async () =>
        {
            Studio.Ipc.Shared.Interfaces.IProjectProcessContainer container = _containerFactory(targetFramework);

            // Registrations are applied before Initialize so the services exist when the container
            // starts. The profile snapshot and theme are captured at preload time.
            InitRegistrations(container);

            var initArgs = new ProjectProcessInitArgs
            {
                ProfileData = _snapshotService.CreateCurrentProfileSnapshot(),
                Theme = _themeService.CurrentTheme
            };

            await container.Initialize(initArgs);
            return container;
        });

        public Studio.Ipc.Shared.Interfaces.IProjectProcessContainer GetStaged(TargetFramework targetFramework, string[] assemblyPaths)
        {
            if (assemblyPaths is null)
                throw new ArgumentNullException(nameof(assemblyPaths));

            // The staged container is reused only when its framework matches and the path sets are
            // equal after lower-casing, ignoring order. For example, staged {"A.dll","b.dll"}
            // matches a request of ["B.DLL","a.dll"].
            if (_staged is { } staged && _staged.GetTargetFramework() == targetFramework)
            {
                var stagedAssemblyPaths = assemblyPaths.Select(p => p.ToLowerInvariant());

                if (_assembliesPaths.SetEquals(stagedAssemblyPaths))
                {
                    // Once the paths match, the slot is cleared whether or not the container turns
                    // out usable.
                    _staged = null;
                    _assembliesPaths = null;

                    if (staged.ProcessId.HasValue)
                    {
                        _performanceLog.GetLog(KnownPerformanceLogs.ProjectOpen).AddEvent(message: "Using staged process");
                        return staged;
                    }

                    _performanceLog.GetLog(KnownPerformanceLogs.ProjectOpen).AddEvent(message: "Staged process does not match");

                    // A matched container without a process id is closed in the background and
                    // null is returned, so the caller has to create one.
                    staged.Close().DoNotAwait();
                }
            }

            // Null is also returned when nothing is staged or the framework or paths differ. In
            // those cases the staged container is kept.
            return null;
        }

        public void SetStaged(Studio.Ipc.Shared.Interfaces.IProjectProcessContainer staged, IEnumerable<string> assemblyPaths)
        {
            if (assemblyPaths == null)
                throw new ArgumentNullException(nameof(assemblyPaths));

            // Any previous staged container is closed first, so at most one is held.
            ClearStaged();

            _staged = staged ?? throw new ArgumentNullException(nameof(staged));
            _assembliesPaths = new HashSet<string>(assemblyPaths.Select(p => p.ToLowerInvariant()));
        }

        public void ClearStaged()
        {
            if (_staged != null)
                _staged.Close().DoNotAwait();

            _staged = null;
            _assembliesPaths = null;
        }

        public void Dispose()
        {
            // Repeated calls return immediately.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;

            _asyncLock.Dispose();
            ClearStaged();

            try
            {
                // Result blocks until each preloaded task completes. An exception from a faulted
                // task is caught and traced, and it ends the loop over the remaining tasks.
                _preloaded.Values.ToList().ForEach(v => v.Result.Close().DoNotAwait());
            }
            catch (Exception e)
            {
                e.Trace();
            }
        }

        public void RegisterServiceProxy<TService>(IIpcProxy<TService> proxy, Type serviceImplType = null) where TService : class
        {
            // Stored for InitRegistrations to replay on each container created afterwards.
            _serviceRegistrations.Add(c => c.RegisterServiceProxy<TService>(proxy, serviceImplType));
        }

        public void RegisterServiceProxy<TProxy, TService>(TProxy proxy, Type serviceImplType = null) where TProxy : class where TService : class
        {
            _serviceRegistrations.Add(c => c.RegisterServiceProxy<TProxy, TService>(proxy, serviceImplType));
        }

        private void InitRegistrations(IProcessContainer container)
        {
            _serviceRegistrations.ForEach(reg => reg(container));
        }

        private void OnProjectOpened(object sender, ProjectEventArgs e)
        {
            // This handler is subscribed only when preloading is enabled. It preloads for the
            // opened project's framework if that matches the last-used setting.
            Initialize(e.Project.TargetFramework);
        }
    }
}
