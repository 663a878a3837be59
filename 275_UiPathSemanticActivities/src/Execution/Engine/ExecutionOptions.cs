/*
 * Run options: the state machine passes Trace, which may be null, to OrderFromTrace before
 * starting.
 */
using System.Collections.Generic;

namespace UiPath.Semantic.Activities.Execution.Engine
{
    using UiPath.Semantic.Activities.Execution.Engine.Contracts;

    internal class ExecutionOptions : IExecutionOptions
    {
        public IReadOnlyList<string> Trace { get; set; }
    }
}
