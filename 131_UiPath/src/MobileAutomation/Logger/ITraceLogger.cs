using System.Diagnostics;

namespace UiPath.MobileAutomation.Logger
{
    public interface ITraceLogger
    {
        void Log(TraceLevel level, string message);
    }
}
