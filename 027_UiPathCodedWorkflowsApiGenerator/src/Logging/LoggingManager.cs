/*
 * Helpers that create logging scopes and run work inside them. Each helper opens a new child scope
 * with default options and executes the given action in it. Passing no parent yields a top-level
 * scope.
 */
using System;
using UiPath.WorkflowProcessor.Common.Logging;

namespace UiPath.CodedWorkflowsApiGenerator.Logging
{
    public static class LoggingManager
    {
        public static LoggingScope InternalScope(this LoggingScope parent, LoggingScopeOptions scopeOptions)
        {
            return new LoggingScope(parent, scopeOptions);
        }

        /// <summary>
        /// Opens the scope with a null parent, so the main action runs in a root scope.
        /// </summary>
        public static LoggingScope ExecuteMain(Action<LoggingScope> action)
        {
            return InternalScope(null, new LoggingScopeOptions()).Execute(action);
        }

        public static Task<LoggingScope> ExecuteGenerator(
            this LoggingScope parent,
            Func<LoggingScope,
            Task> action)
        {
            return InternalScope(parent, new LoggingScopeOptions()).Execute(action);
        }
    }
}
