/*
 * Callback contract for sending log text, with Information as the default level.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace UiPath.ProjectPackager.IpcContracts;

public interface IPackagerIpcCallback
{
    Task OnLogMessage(string logMessage, LogLevel logLevel = LogLevel.Information);
}
