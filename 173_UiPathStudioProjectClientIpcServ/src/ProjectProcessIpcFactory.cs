using System.Threading;
using CommandLine;
using UiPath.Shared;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Interfaces;
using UiPath.Studio.Ipc.Shared.Services;
using UiPath.Studio.Project.Client.Ipc.Interfaces;
using UiPath.Studio.Project.Contracts.Ipc;

namespace UiPath.Studio.Project.Client.Ipc.Services
{
    /// <summary>
    /// Starts the project process of a target framework (the .NET Framework one for Legacy
    /// projects, the .NET one otherwise) and connects to its services.
    /// </summary>
    public sealed class ProjectProcessIpcFactory : MultiServiceIpcFactoryBase<IProjectProcessControlService, IProcessCallback>
    {
        public const string LegacyAppName = "UiPath.Studio.Project.exe";
        public const string NetAppName = "UiPath.Studio.Project.Net.exe";

        /// <summary>
        /// The constructor without the services, which the service locator supplies.
        /// </summary>
        public delegate IMultiServiceIpcFactory<IProjectProcessControlService, IProcessCallback> Factory(
            string friendlyName, IProcessCallback callback, IProcessObserver processObserver, TargetFramework targetFramework);

        private readonly TargetFramework _targetFramework;

        public ProjectProcessIpcFactory(string friendlyName, IProcessCallback callback, IProcessObserver processObserver,
            TargetFramework targetFramework, IpcFactoryBaseServices services)
            : base(friendlyName, callback, processObserver, services)
        {
            _targetFramework = targetFramework;
        }

        protected override string AppName => _targetFramework == TargetFramework.Legacy ? LegacyAppName : NetAppName;

        protected override string FormatArguments(string endpoint) =>
            Parser.Default.FormatCommandLine(new BaseCliOptions { Culture = Thread.CurrentThread.CurrentUICulture.Name, Endpoint = endpoint });
    }
}
