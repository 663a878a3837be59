using Castle.Core.Logging;
using UiPath.Orchestrator.Core.Web;

namespace UiPath.Orchestrator.Core.Logging
{
    /// <summary>
    /// The server's logger: a Castle logger that can also write an entry described entirely by its
    /// context data (level, message, time and properties). The host's logging facility creates it.
    /// </summary>
    public interface IUiPathLogger : ILogger
    {
        void WriteLog(RequestContextData contextData);
    }
}
