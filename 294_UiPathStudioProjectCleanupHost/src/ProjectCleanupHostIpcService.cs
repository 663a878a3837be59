/*
 * Host-side implementation of the cleanup IPC contract. During the handshake it starts monitoring
 * the parent process when the caller sends that process's id, and it always accepts.
 * StartProjectCleanup first loads the sent assembly paths through the resolver, then runs the
 * in-process cleanup service on the sent workflows. The loading comes first so those assemblies
 * are already in the process when cleanup starts.
 */
using System.Threading.Tasks;
using UiPath.CoreIpc;
using UiPath.Studio.Plugin.Workflow.Contracts.TextExpressionCleanup;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;
using UiPath.Studio.Ipc.Shared;
using UiPath.Studio.Ipc.Shared.Wrappers;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public sealed class ProjectCleanupHostIpcService : IProjectCleanupHostIpcService
    {
        private readonly CoreIpcMessageWrapper<HandshakeArgs>.Factory _messageWrapperFactory;
        private readonly IParentProcessMonitor _processMonitor;
        private readonly IAssemblyResolver _assemblyResolver;
        private readonly ICleanupService _cleanupService;

        public ProjectCleanupHostIpcService(CoreIpcMessageWrapper<HandshakeArgs>.Factory messageWrapperFactory,
            IParentProcessMonitor processMonitor,
            ICleanupService cleanupService,
            IAssemblyResolver assemblyResolver)
        {
            _messageWrapperFactory = messageWrapperFactory;
            _processMonitor = processMonitor;
            _cleanupService = cleanupService;
            _assemblyResolver = assemblyResolver;
        }

        public Task<bool> Handshake(Message<HandshakeArgs> m)
        {
            // The raw CoreIpc message is wrapped so the handshake logic works against
            // ICoreIpcMessage.
            var message = _messageWrapperFactory(m);
            return HandshakeInternal(message);
        }

        public Task OnConnectionEstablished()
        {
            // No work is needed when the connection is established.
            return Task.CompletedTask;
        }

        public async Task<Void> StartProjectCleanup(ProjectCleanupHostServerInitArgs args)
        {
            // Paths that fail to load are traced and skipped by the resolver, so cleanup still
            // runs without them.
            _assemblyResolver.LoadAssemblies(args.Assemblies);
            await _cleanupService.CleanupWorkflowsAsync(args.Workflows);
            // The contract returns Task of Void, so an empty Void value marks completion.
            return new Void();
        }

        private Task<bool> HandshakeInternal(ICoreIpcMessage<HandshakeArgs> m)
        {
            var data = m.Payload;
            // The parent process id is optional; with no id, no monitoring is attached.
            if (data.ParentProcessId.HasValue)
            {
                _processMonitor.Attach(data.ParentProcessId.Value);
            }

            // The handshake is accepted for any payload.
            return Task.FromResult(true);
        }
    }
}
