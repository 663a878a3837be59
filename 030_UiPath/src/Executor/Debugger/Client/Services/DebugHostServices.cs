// The executor-side pieces of the debugger that the agent's container registers for the job that it
// hands to the robot's executor; the executor host is not on this machine, so they hold no members
// that the agent calls.
namespace UiPath.Executor.Debugger.Client.Services
{
    public interface IDebugHostAdapter
    {
    }

    public class DebugHostAdapter : IDebugHostAdapter
    {
    }
}

namespace UiPath.Executor.Debugger.Client.CallStack.Services
{
    public interface IExecutionCallstack
    {
    }

    public class ExecutionCallstack : IExecutionCallstack
    {
    }
}

namespace UiPath.Executor.Debugger.Client.BreakEvaluator.Services
{
    public interface IExecutionBreakEvaluator
    {
    }

    public class ExecutionBreakEvaluator : IExecutionBreakEvaluator
    {
    }

    public interface IWorkflowExecutionSkipBehavior
    {
    }

    public interface IWorkflowExecutionPauseBehavior
    {
    }

    public interface IProjectBreakpointResolver
    {
    }

    public class ProjectBreakpointResolver : IProjectBreakpointResolver
    {
    }
}

namespace UiPath.Executor.Debugger.Client.ContextConverter.Services
{
    public interface IWorkflowContextConverter
    {
    }

    public class WorkflowContextConverter : IWorkflowContextConverter
    {
    }
}
