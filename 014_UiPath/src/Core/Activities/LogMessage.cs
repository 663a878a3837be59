/*
 * Writes Message to a TraceSource at the severity chosen by Level. IsUserLog picks between the
 * user and default workflow trace sources, and a new source is created on each execution.
 */
using System.Activities;
using System.ComponentModel;
using System.Diagnostics;
using UiPath.Shared;

namespace UiPath.Core.Activities
{
    public class LogMessage : CodeActivity
    {
        [Category("Log")]
        [RequiredArgument]
        public InArgument<string> Message { get; set; }

        [Category("Log")]
        public CurentLogLevel Level { get; set; }

        /// <summary>
        /// Defaults to true, so entries go to the WorkflowUser source unless internal code clears
        /// it.
        /// </summary>
        internal bool IsUserLog { get; set; } = true;

        public LogMessage()
        {
            Level = CurentLogLevel.Info;
        }

        protected override void Execute(CodeActivityContext context)
        {
            var message = Message.Get(context);
            var logSource = new TraceSource(IsUserLog ? TraceSourceNames.WorkflowUser : TraceSourceNames.WorkflowDefault);

            // Maps each level to the TraceEventType of matching severity; for example, Trace
            // becomes Verbose and Fatal becomes Critical.
            switch (Level)
            {
                case CurentLogLevel.Trace:
                    logSource.TraceEvent(TraceEventType.Verbose, 0, message);
                    break;
                case CurentLogLevel.Info:
                    logSource.TraceEvent(TraceEventType.Information, 0, message);
                    break;
                case CurentLogLevel.Warn:
                    logSource.TraceEvent(TraceEventType.Warning, 0, message);
                    break;
                case CurentLogLevel.Error:
                    logSource.TraceEvent(TraceEventType.Error, 0, message);
                    break;
                case CurentLogLevel.Fatal:
                    logSource.TraceEvent(TraceEventType.Critical, 0, message);
                    break;
                // A Level value outside the named members logs a fixed error text in place of the
                // message, so the message itself is not written.
                default:
                    logSource.TraceEvent(TraceEventType.Error, 0, "Invalid log level");
                    break;
            }
        }
    }
}
