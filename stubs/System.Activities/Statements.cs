// Stand-in for the workflow's built-in statements as plain holders of their parts: sequences,
// branches, assignments, loops, flowcharts and state machines. Nothing executes.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace System.Activities.Statements
{
    public sealed class Sequence : NativeActivity
    {
        public Collection<Activity> Activities { get; } = new();
        public Collection<Variable> Variables { get; } = new();
    }

    public sealed class If : NativeActivity
    {
        public If() { }
        public If(InArgument<bool> condition) => Condition = condition;

        public InArgument<bool> Condition { get; set; }
        public Activity Then { get; set; }
        public Activity Else { get; set; }
    }

    public sealed class Assign : CodeActivity
    {
        public OutArgument To { get; set; }
        public InArgument Value { get; set; }
    }

    public sealed class Assign<T> : CodeActivity
    {
        public OutArgument<T> To { get; set; }
        public InArgument<T> Value { get; set; }
    }

    public sealed class WriteLine : CodeActivity
    {
        public InArgument<string> Text { get; set; }
        public InArgument<IO.TextWriter> TextWriter { get; set; }
    }

    public sealed class ForEach<T> : NativeActivity
    {
        public InArgument<IEnumerable<T>> Values { get; set; }
        public ActivityAction<T> Body { get; set; }
    }

    public sealed class While : NativeActivity
    {
        public Activity<bool> Condition { get; set; }
        public Activity Body { get; set; }
        public Collection<Variable> Variables { get; } = new();
    }

    public sealed class Delay : NativeActivity
    {
        public InArgument<TimeSpan> Duration { get; set; }
    }

    public sealed class Flowchart : NativeActivity
    {
        public FlowNode StartNode { get; set; }
        public Collection<FlowNode> Nodes { get; } = new();
        public Collection<Variable> Variables { get; } = new();
    }

    public abstract class FlowNode
    {
        private protected FlowNode() { }
    }

    public sealed class FlowStep : FlowNode
    {
        public Activity Action { get; set; }
        public FlowNode Next { get; set; }
    }

    public sealed class FlowDecision : FlowNode
    {
        public FlowDecision() { }
        public FlowDecision(Activity<bool> condition) => Condition = condition;

        public Activity<bool> Condition { get; set; }
        public string DisplayName { get; set; } = "Decision";
        public FlowNode True { get; set; }
        public FlowNode False { get; set; }
        public string TrueLabel { get; set; } = "True";
        public string FalseLabel { get; set; } = "False";
    }

    public sealed class FlowSwitch<T> : FlowNode
    {
        public Activity<T> Expression { get; set; }
        public string DisplayName { get; set; } = "Switch";
        public FlowNode Default { get; set; }
        public string DefaultCaseDisplayName { get; set; } = "Default";
        public IDictionary<T, FlowNode> Cases { get; } = new Dictionary<T, FlowNode>();
    }

    public sealed class StateMachine : NativeActivity
    {
        public State InitialState { get; set; }
        public Collection<State> States { get; } = new();
        public Collection<Variable> Variables { get; } = new();
    }

    public sealed class State
    {
        public string DisplayName { get; set; } = "State";
        public Activity Entry { get; set; }
        public Activity Exit { get; set; }
        public Collection<Transition> Transitions { get; } = new();
        public Collection<Variable> Variables { get; } = new();
        public bool IsFinal { get; set; }
    }

    public sealed class Transition
    {
        public string DisplayName { get; set; } = "Transition";
        public Activity Trigger { get; set; }
        public Activity<bool> Condition { get; set; }
        public Activity Action { get; set; }
        public State To { get; set; }
    }

    /// <summary>Whether a collection holds an item.</summary>
    public sealed class ExistsInCollection<T> : CodeActivity<bool>
    {
        public InArgument<ICollection<T>> Collection { get; set; }
        public InArgument<T> Item { get; set; }
    }

    /// <summary>Removes an item from a collection; the result says whether it was there.</summary>
    public sealed class RemoveFromCollection<T> : CodeActivity<bool>
    {
        public InArgument<ICollection<T>> Collection { get; set; }
        public InArgument<T> Item { get; set; }
    }
}
