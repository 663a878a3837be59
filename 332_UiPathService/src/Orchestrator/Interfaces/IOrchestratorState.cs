using System.IO;
using UiPath.Service.Orchestrator.Core;

namespace UiPath.Service.Orchestrator.Interfaces
{
    public enum ConnectionState
    {
        NotConnected,
        Pending,
        Connected,
        /// <summary>The robot works without the server.</summary>
        Offline
    }

    /// <summary>
    /// Whether the robot is connected to the server, and the client and settings of that
    /// connection.
    /// </summary>
    public interface IOrchestratorState
    {
        ConnectionState State { get; }

        /// <summary>
        /// The client of the current connection; null when not connected.
        /// </summary>
        IOrchestratorClient Client { get; }

        /// <summary>
        /// The server's settings of the current connection; null when not connected.
        /// </summary>
        IOrchestratorSettings Settings { get; }

        /// <summary>
        /// Why the last attempt to connect failed; null after a connection.
        /// </summary>
        Exception LastError { get; }
    }

    public static class OrchestratorStateExtensions
    {
        public static bool IsConnected(this IOrchestratorState state) =>
            state.State == ConnectionState.Connected && state.Client != null;
    }
}

namespace UiPath.Service.Orchestrator
{
    using UiPath.Service.Orchestrator.Interfaces;
    using UiPath.Shared.Threading;

    /// <summary>
    /// The connection state that the server controller moves: pending from the controller's start
    /// until that start has run, then not connected, which the controller's loop connects (at its
    /// first look, with the saved connection, and every 30 s while a try fails); connected with a
    /// client; not connected again after a disconnect.
    /// </summary>
    public sealed class OrchestratorState : IOrchestratorState
    {
        private readonly TaskScheduler _scheduler;

        public OrchestratorState(TaskScheduler scheduler = null) => _scheduler = scheduler ?? TaskScheduler.Default;

        public ConnectionState State { get; private set; }
        public IOrchestratorClient Client { get; private set; }
        public IOrchestratorSettings Settings => Client?.Settings;
        public Exception LastError { get; private set; }

        /// <summary>
        /// The server refused the robot as an unknown device on the last disconnection.
        /// </summary>
        public bool DeviceUnknown { get; private set; }

        /// <summary>
        /// The move to not connected is queued on the service's scheduler, so it runs after the
        /// start that set pending and before the loop that the start queued next.
        /// </summary>
        public void SetPending()
        {
            State = ConnectionState.Pending;
            _scheduler.Run(() =>
            {
                if (State == ConnectionState.Pending)
                    State = ConnectionState.NotConnected;
            });
        }

        public void SetConnected(IOrchestratorClient client)
        {
            Client = client ?? throw new ArgumentNullException(nameof(client));
            LastError = null;
            DeviceUnknown = false;
            State = ConnectionState.Connected;
        }

        public void SetDisconnected(bool deviceUnknown)
        {
            Client = null;
            DeviceUnknown = deviceUnknown;
            State = ConnectionState.NotConnected;
        }

        public void MarkFailure(Exception error)
        {
            LastError = error;
        }
    }
}
