/*
 * Exposes a settable password for the TCP agent.
 */
namespace UiPath.RemoteDebugging.Agent.Tcp.Services;
public interface ITcpSettingsService
{
    string Password { get; set; }
}
