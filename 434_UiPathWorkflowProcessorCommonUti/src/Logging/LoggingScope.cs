using System;
using System.Threading.Tasks;

namespace UiPath.WorkflowProcessor.Common.Logging
{
    /// <summary>
    /// A scope of a workflow processor run, nested under its parent (none for the root). Execute runs
    /// the work inside the scope and hands the scope back; a failure of the work goes to the caller.
    /// </summary>
    public class LoggingScope
    {
        public LoggingScope(LoggingScope parent, LoggingScopeOptions options)
        {
            Parent = parent;
            Options = options ?? new LoggingScopeOptions();
        }

        public LoggingScope Parent { get; }

        public LoggingScopeOptions Options { get; }

        /// <summary>Where the scope's messages go.</summary>
        public Logger Logger { get; } = new Logger();

        public LoggingScope Execute(Action<LoggingScope> action)
        {
            action(this);
            return this;
        }

        public async Task<LoggingScope> Execute(Func<LoggingScope, Task> action)
        {
            await action(this);
            return this;
        }
    }
}
