using UiPath.Service.Core;
using UiPath.Service.Core.CredentialsProxy;
using UiPath.Service.Core.Persistence;
using UiPath.Service.Orchestrator.Core;
using UiPath.Service.Settings;

namespace UiPath.Service.Orchestrator.Notifications
{
    /// <summary>
    /// Takes the server's notifications for a connection, with what they act on: the jobs, the client,
    /// the logger, heartbeats, persistence, sessions, settings and credentials proxy; disposed when the
    /// connection drops.
    /// </summary>
    public sealed class NotificationProcessor : IDisposable
    {
        public NotificationProcessor(IExecutionManager executionManager, IOrchestratorClient client, IMessageBatching logger,
            HeartbeatGenerator heartbeatGenerator, IPersistenceBlobManager persistenceBlobManager, IUnattendedSessions sessions,
            IRobotSettings robotSettings, CredentialsProxyClient credentialsProxyClient, string unattendedUserToken)
        {
            ExecutionManager = executionManager;
            Client = client;
            Logger = logger;
            HeartbeatGenerator = heartbeatGenerator;
        }

        public IExecutionManager ExecutionManager { get; private set; }
        public IOrchestratorClient Client { get; private set; }
        public IMessageBatching Logger { get; private set; }
        public HeartbeatGenerator HeartbeatGenerator { get; private set; }

        public void Dispose()
        {
            ExecutionManager = null;
            Client = null;
            Logger = null;
            HeartbeatGenerator = null;
        }
    }
}
