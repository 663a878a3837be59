/*
 * Serves the IPC requests of the repair process. A client first calls Handshake, which stores a
 * progress sink built from the client's callback and can attach a monitor to the parent process.
 * StartServicesRepair then reads the project file from disk, turns it into a detached project
 * model with extra referenced assemblies, and passes it to the repair service. Each service name
 * that the repair reports as progress goes back to the client through the stored sink, so a
 * handshake must come before any repair.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Contracts.AssemblyGenerator;
using UiPath.Studio.WebServiceRepair.Shared.Interfaces;
using UiPath.Studio.WebServiceRepair.Shared.Models.JobArgs;
using UiPath.Studio.Workflow.Shared.Project.ProjectTypes;
using UiPath.Studio.WebServiceRepair.Shared.Services.Interfaces;
using UiPath.Studio.WebServiceRepair.Services.Interfaces;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.WebServiceRepair.Services
{
    public sealed class WebServiceRepairIpcService : IWebServiceRepairIpcService, IIpcHandshake
    {
        private readonly WebServiceRepairIpcResponseService.Factory _callbackSinkFactory;
        private readonly CoreIpcMessageWrapper<HandshakeArgs>.Factory _messageWrapperFactory;
        private readonly IParentProcessMonitor _processMonitor;
        private readonly IFileSystem _fileSystem;
        private readonly IWorkflowProjectRepository _workflowProjectRepository;
        private readonly IGeneratedAssembliesRepairService _generatedAssembliesRepairService;
        private readonly Func<IWorkflowProject, DetachedProjectModel> _detachedProjectModelFactory;

        /// <summary>
        /// Set on each handshake and used by the progress handler in StartServicesRepair; a later
        /// handshake replaces it.
        /// </summary>
        private IWebServiceRepairIpcResponseService _sink;

        public WebServiceRepairIpcService(
            WebServiceRepairIpcResponseService.Factory callbackSinkFactory,
            CoreIpcMessageWrapper<HandshakeArgs>.Factory messageWrapperFactory,
            IParentProcessMonitor processMonitor,
            IFileSystem fileSystem,
            IWorkflowProjectRepository workflowProjectRepository,
            IGeneratedAssembliesRepairService generatedAssembliesRepairService,
            Func<IWorkflowProject, DetachedProjectModel> detachedProjectModelFactory = null)
        {
            _callbackSinkFactory = callbackSinkFactory;
            _messageWrapperFactory = messageWrapperFactory;
            _processMonitor = processMonitor;
            _fileSystem = fileSystem;
            _workflowProjectRepository = workflowProjectRepository;
            _generatedAssembliesRepairService = generatedAssembliesRepairService;
            _detachedProjectModelFactory = detachedProjectModelFactory;
        }

        public Task<bool> Handshake(CoreIpc.Message<HandshakeArgs> m) => HandshakeInternal(_messageWrapperFactory(m));

        Task IIpcHandshake.OnConnectionEstablished() => Task.CompletedTask;

        private Task<bool> HandshakeInternal(ICoreIpcMessage<HandshakeArgs> m)
        {
            HandshakeArgs args = m.Payload;
            IWebServiceRepairIpcCallback callback = m.GetCallback<IWebServiceRepairIpcCallback>();
            _sink = _callbackSinkFactory(callback);
            // The monitor is attached only when the client sends its parent process id.
            if (args.ParentProcessId.HasValue)
            {
                _processMonitor.Attach(args.ParentProcessId.Value);
            }

            return Task.FromResult(true);
        }
        
        public async Task<IEnumerable<string>> StartServicesRepair(WebServiceRepairServerInitArgs args)
        {
            DetachedProjectModel project = GetDetachedProjectModel(args.ProjectPath, args.Assemblies);

            // Progress<T> runs the handler on the captured synchronization context or on the
            // thread pool, so reports reach the client asynchronously.
            return await _generatedAssembliesRepairService.RepairAllAssemblies(project, args.InitiatedBy, new Progress<string>(repairedService =>
            {             
                _sink.ReportProgress(repairedService);
            }));
        }
        
        private DetachedProjectModel GetDetachedProjectModel(string projectPath, string[] assemblies )
        {
            WorkflowProject project = ReadProject(projectPath);
            var detachedProjectModel = _detachedProjectModelFactory(project);
            // The extra assemblies from the request are added to the references the project file
            // already lists.
            detachedProjectModel.SetAdditionalReferencedAssemblies(assemblies);
            return detachedProjectModel;
        }
        
        private WorkflowProject ReadProject(string path)
        {
            // The whole project file is read as text, and the same path is passed on with the
            // text.
            var projectText = _fileSystem.File.ReadAllText(path);
            return _workflowProjectRepository.OpenProjectFromText(projectText, path,false);
        }
    }
}
