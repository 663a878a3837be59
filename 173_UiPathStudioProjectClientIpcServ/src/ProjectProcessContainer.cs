/*
 * Runs a project process through a process-container base and forwards project-open stages and
 * assembly loading to that process's control service over IPC. Initialize(args) stores the init
 * arguments before awaiting the base Initialize(), and CreateArgs hands them back once. Stage-two
 * open connects the services before making its call. Both Initialize and stage two turn a
 * TimeoutException into a RecoverableException. Both open stages are timed in the ProjectOpen
 * performance log.
 */
using System;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Contracts;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Ipc.Shared.Services;
using UiPath.Studio.Project.Client.Ipc.Interfaces;
using UiPath.Studio.Project.Client.LocalizationResources;
using UiPath.Studio.Project.Contracts.Ipc;
using UiPath.Studio.Shared.Assemblies;

namespace UiPath.Studio.Project.Client.Ipc.Services
{
    /// <summary>
    /// Class that is responsible for connecting with the project process and getting a pool of services that can be used for communication
    /// </summary>
    internal class ProjectProcessContainer : 
        ProcessContainerBase<IProjectProcessControlService, IProcessCallback, ProjectProcessInitArgs>,
        IProjectProcessContainer
    {
        /// <summary>
        /// Passed as the first argument to the IPC factory.
        /// </summary>
        private const string FriendlyName = "Studio project container";
        private readonly ProjectProcessIpcFactory.Factory _ipcFactory;
        private readonly TargetFramework _targetFramework;
        private readonly IPerformanceLog _performanceLog;
        /// <summary>
        /// Set by Initialize(args) and cleared by the next CreateArgs call.
        /// </summary>
        private ProjectProcessInitArgs _initArgs;

        public ProjectProcessContainer(ProjectProcessIpcFactory.Factory ipcFactory, TargetFramework targetFramework, IPerformanceLog performanceLog)
        {
            _ipcFactory = ipcFactory;
            _targetFramework = targetFramework;
            _performanceLog = performanceLog;
        }

        /// <inheritdoc cref="IProjectProcessContainer.ExecuteStageOneOpen"/>
        public async Task<AssemblyLoadResult[]> ExecuteStageOneOpen(ProjectProcessOpenStageOneArgs args)
        {
            // The tracked interval covers the whole awaited IPC call, because the using block
            // disposes only after the call completes.
            using (_performanceLog.GetLog(KnownPerformanceLogs.ProjectOpen).TrackInterval(methodName:nameof(ExecuteStageOneOpen)))
            {
                return await _processIpcService.ExecuteStageOneOpen(args);
            }
        }

        /// <inheritdoc cref="IProjectProcessContainer.ExecuteStageTwoOpen"/>
        public async Task<bool> ExecuteStageTwoOpen(ProjectProcessOpenStageTwoArgs args)
        {
            try
            {
                // Connecting is timed apart from the stage-two call, so the ProjectOpen log
                // records two distinct intervals.
                using (_performanceLog.GetLog(KnownPerformanceLogs.ProjectOpen).TrackInterval(methodName: nameof(ConnectServices)))
                {
                    await ConnectServices();
                }

                using (_performanceLog.GetLog(KnownPerformanceLogs.ProjectOpen).TrackInterval(methodName: nameof(ExecuteStageTwoOpen)))
                {
                    await _processIpcService.ExecuteStageTwoOpen(args);
                }
            }
            catch (TimeoutException e)
            {
                // A timeout while connecting or during stage two becomes a recoverable error with
                // the localized timeout message, and the original exception is passed along.
                throw new RecoverableException(strings.ProjectProcessTimeoutError, exception: e);
            }


            // Returns true whenever no exception escaped, because the awaited stage-two call
            // yields no value that is used here.
            return true;
        }

        /// <inheritdoc cref="IProjectProcessContainer.GetTargetFramework"/>
        public TargetFramework GetTargetFramework()
        {
            return _targetFramework;
        }

        /// <inheritdoc cref="IProjectProcessContainer.Initialize"/>
        public async Task<bool> Initialize(ProjectProcessInitArgs args)
        {
            try
            {
                // Stored before the base Initialize() is awaited, so CreateArgs can return them if
                // it is called during initialization.
                _initArgs = args;
                return await Initialize();
            }
            catch (TimeoutException e)
            {
                throw new RecoverableException(strings.ProjectProcessTimeoutError, exception: e);
            }
        }

        /// <inheritdoc cref="IProjectProcessContainer.LoadAssemblies"/>
        public Task<AssemblyLoadResult[]> LoadAssemblies(string[] paths)
        {
            // Forwarded directly, without the timing or timeout translation that the open stages
            // use.
            return _processIpcService.LoadAssemblies(paths);
        }

        /// <inheritdoc cref="IProjectProcessContainer.NotifyConnectionEstablished"/>
        public Task NotifyConnectionEstablished()
        {
            return _processIpcService.NotifyConnectionEstablished();
        }

        protected override ProjectProcessInitArgs CreateArgs()
        {
            var args = _initArgs;
            // Clearing makes the args one-shot, so a later call returns null unless
            // Initialize(args) stores new ones.
            _initArgs = null;
            return args;
        }

        protected override IMultiServiceIpcFactory<IProjectProcessControlService, IProcessCallback> CreateIpcFactory()
        {
            // This container fills both middle factory parameters, and the target framework is the
            // one fixed at construction.
            return _ipcFactory(FriendlyName, this, this, GetTargetFramework());
        }
    }
}
