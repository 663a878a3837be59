/*
 * Settable holder for the password that incoming TCP debug connections must match.
 */
namespace UiPath.RemoteDebugging.Agent.Tcp.Services
{
    public class TcpSettingsService : ITcpSettingsService
    {
        public string? Password { get; set; }
    }
}
