using UiPath.Service.Core.Orchestrator.Access;
using UiPath.Service.Orchestrator.Core;

namespace UiPath.Service.Orchestrator.Impl
{
    /// <summary>
    /// The notification channel of a server connection, with the settings and machine authentication it
    /// was made with; off where the connection disables SignalR.
    /// </summary>
    public sealed class SignalRProvider : IAsyncDisposable
    {
        public SignalRProvider(IOrchestratorSettings settings, MachineAuthentication authentication, bool disableSignalR)
        {
            Settings = settings;
            Authentication = authentication;
            Enabled = !disableSignalR;
        }

        public IOrchestratorSettings Settings { get; }
        public MachineAuthentication Authentication { get; }
        public bool Enabled { get; private set; }

        public ValueTask DisposeAsync()
        {
            Enabled = false;
            return ValueTask.CompletedTask;
        }
    }
}
