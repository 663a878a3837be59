/*
 * Runs workflow cleanup in a separate host process. Each CleanupWorkflowsAsync call builds a new
 * server adapter whose IPC factory carries the database endpoint and the project's expression
 * language. It starts the host executable found in the target-framework bin folder and connects to
 * it under a fresh endpoint name. It then sends the project path, referenced assemblies, workflow
 * list and target framework, and closes the proxy. The calls have to run in that order, because
 * the adapter only has a server proxy once ConnectToServer has finished.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Logs;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.TextExpressionCleanup;
using UiPath.Studio.App.Project;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.ProjectCleanup.Host
{
    /// <summary>
    /// Only the workflow cleanup entry point is overridden; the cleanup factory is handed to the
    /// base class.
    /// </summary>
    public sealed class CleanupServiceProxy : CleanupService
    {
        private readonly IWorkflowProjectModel _workflowProjectModel;
        private readonly string _dataBaseEndpoint;
        private readonly IFileSystem _fileSystem;
        private readonly IOutputLoggerService _outputLogger;
        private readonly IProcessService _processService;

        public CleanupServiceProxy(IWorkflowProjectModel workflowProjectModel,
            string dataBaseEndpoint,
            IWorkflowCleanupFactory workflowCleanupFactory,
            IFileSystem fileSystem,
            IOutputLoggerService outputLogger,
            IProcessService processService
            ) : base(workflowCleanupFactory)
        {
            _workflowProjectModel = workflowProjectModel;
            _dataBaseEndpoint = dataBaseEndpoint;
            _fileSystem = fileSystem;
            _outputLogger = outputLogger;
            _processService = processService;
        }

        public override async System.Threading.Tasks.Task CleanupWorkflowsAsync(IEnumerable<string> workflows)
        {
            // A new GUID for every call becomes the IPC endpoint, so each cleanup run connects on
            // its own endpoint.
            var projectCleanupHostServerIdentity = System.Guid.NewGuid().ToString();
            var ipcFactoryBaseServices = new IpcFactoryBaseServices(_fileSystem, _processService);
            ProjectCleanupHostServerAdapter projectCleanupServerAdapter = CreateServerAdapter(ipcFactoryBaseServices);
            // This has to finish before StartProjectCleanup, since the adapter's server proxy is
            // set during the connect. The process id it returns is not used here.
            await InitializeConnectionToServer(projectCleanupServerAdapter, projectCleanupHostServerIdentity);
            // The assembly paths and workflow list are copied into arrays so the serializable init
            // args carry plain values.
            await projectCleanupServerAdapter.StartProjectCleanup(new ProjectCleanupHostServerInitArgs
            {
                ProjectPath = _workflowProjectModel.FilePath,
                Assemblies = _workflowProjectModel.ReferencedAssemblies.ToArray(),
                Workflows = workflows.ToArray(),
                TargetFramework = _workflowProjectModel.TargetFramework
            });
            await projectCleanupServerAdapter.Close();
        }

        private ProjectCleanupHostServerAdapter CreateServerAdapter(IpcFactoryBaseServices ipcFactoryBaseServices)
        {
            
            
            // The lambda captures this instance's database endpoint and reads the project's
            // expression language when the adapter invokes it, so both end up on the host's
            // command line.
            var factory = new ProjectCleanupHostIpcFactory.Factory((friendlyName, callback, processObserver) =>
                {
                    return new ProjectCleanupHostIpcFactory(
                        friendlyName, _dataBaseEndpoint, _workflowProjectModel.ExpressionLanguage,
                        callback, processObserver, ipcFactoryBaseServices);
                }
            );
            // The first argument is the adapter's useBinarySerializer flag.
            return new ProjectCleanupHostServerAdapter(true, factory);
        }

        private async System.Threading.Tasks.Task<int> InitializeConnectionToServer(ProjectCleanupHostServerAdapter serverAdapter, string projectCleanupHostServerIdentity)
        {
            _outputLogger.Log(new LogEventArgs(System.DateTime.Now, "Starting ProjectCleanupHost process...", Models.LogLevel.Info));
            // The bin folder is worked out from the project's target framework and the directory
            // of the running assembly.
            var targetBinDir =
                _workflowProjectModel.TargetFramework.GetTargetBinDirectory(_fileSystem,
                    System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location));

            // The helper returns null when it finds neither the executable nor a portable command
            // line in that folder. That case is turned into an exception whose message is the
            // localized BinaryNotFound text, filled with the exe name and the folder.
            var projectCleanupServerPath = Studio.Shared.Utilities.CommandLineUtils.GetExeOrPortableCommandLinePath(_fileSystem, targetBinDir, "UiPath.Studio.ProjectCleanup.Host.exe")
                ?? throw new System.Exception(
                    string.Format(UiPath.Studio.ProjectCleanup.Host.LocalizationResources.Strings.BinaryNotFound, "UiPath.Studio.ProjectCleanup.Host.exe", targetBinDir));

            // "ProjectCleanupHostClient" becomes the friendly name passed to the IPC factory
            // delegate.
            return await serverAdapter.ConnectToServer(projectCleanupHostServerIdentity, "ProjectCleanupHostClient", projectCleanupServerPath);
        }
    }
}
