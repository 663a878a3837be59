using UiPath.Service.Orchestrator.Models;

namespace UiPath.Service.Orchestrator.Core
{
    /// <summary>
    /// The robot's channel for the server's notifications: it subscribes under the machine key and
    /// reconnects by itself until shut down.
    /// </summary>
    public interface ISignalRClient
    {
        event Action<SignalRNotification> NotificationReceived;
        Task InitHub(string hubUrl, string hubName);
        Task ShutdownHub();
    }

    /// <summary>
    /// The transports the notification channel may use, tried in the order WebSocket, Server-Sent
    /// Events, long polling.
    /// </summary>
    [Flags]
    public enum SignalRTransports
    {
        None = 0,
        WebSocket = 1,
        ServerSentEvents = 2,
        LongPolling = 4,
        All = WebSocket | ServerSentEvents | LongPolling
    }

    public interface ISignalRSettings
    {
        SignalRTransports SignalRTransports { get; }
    }
}

namespace UiPath.Service.Orchestrator.Models
{
    /// <summary>
    /// A notification the server pushes to the robot; it carries no field that the robot reads.
    /// </summary>
    public class SignalRNotification
    {
    }
}
