/*
 * Sends Info messages to Trace as warnings, each prefixed with "Warn: ".
 */
using System.Diagnostics;

namespace UiPath.Licensing.Boon
{
    public class LoggerWrapperWithTraceLevelRedirect : LoggerWrapper
    {
        public override void Info(string message)
        {
            Trace.TraceWarning("Warn: " + message);
        }
    }
}
