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

    /// <summary>
    /// The connection state that the server controller moves: pending while it tries to connect,
    /// connected with a client, or not connected (a failure keeps trying, so it stays pending).
    /// </summary>
    public sealed class OrchestratorState : IOrchestratorState
    {
        public ConnectionState State { get; private set; }
        public IOrchestratorClient Client { get; private set; }
        public IOrchestratorSettings Settings => Client?.Settings;
        public Exception LastError { get; private set; }

        /// <summary>
        /// The server refused the robot as an unknown device on the last disconnection.
        /// </summary>
        public bool DeviceUnknown { get; private set; }

        public void SetPending()
        {
            State = ConnectionState.Pending;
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
