// Stand-in for the debugger API's flow-control actions: what a debug run does before it starts from
// a chosen activity (set a variable or argument, jump into a child of a container).
using UiPath.Shared.Workflow;

namespace UiPath.Executor.Debugger.Api.Models.FlowControl
{
    public interface IFlowControlAction
    {
        /// <summary>The activity the action applies to.</summary>
        CompositeActivityId ActivityId { get; }
    }

    /// <summary>Sets a variable or argument in the scope of an activity to the value of an expression.</summary>
    public sealed class SetValue : IFlowControlAction
    {
        public SetValue(CompositeActivityId activityId, string name, string expressionText)
        {
            ActivityId = activityId;
            Name = name;
            ExpressionText = expressionText;
        }

        public CompositeActivityId ActivityId { get; }

        public string Name { get; }

        public string ExpressionText { get; }
    }

    /// <summary>Makes a container start at one of its children instead of at its first one.</summary>
    public sealed class JumpToChildActivity : IFlowControlAction
    {
        public JumpToChildActivity(CompositeActivityId activityId, CompositeActivityId childActivityId)
        {
            ActivityId = activityId;
            ChildActivityId = childActivityId;
        }

        public CompositeActivityId ActivityId { get; }

        public CompositeActivityId ChildActivityId { get; }
    }
}
