/*
 * Trace source whose switch lets every level through, so any filtering is left to the Filter of
 * each listener.
 */
using System.Diagnostics;

namespace UiPath.CommandLine.Core.TraceSources
{
    public class BusinessTraceSource : TraceSource
    {
        public BusinessTraceSource()
            : base(nameof(BusinessTraceSource))
        {
            var traceSwitch = new SourceSwitch(nameof(BusinessTraceSource)) { Level = SourceLevels.All };
            Switch = traceSwitch;
        }
    }
}
