using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Shared.Extensions
{
    /// <summary>
    /// A design-time holder of one text argument: it gives an expression that belongs to no real
    /// activity (the condition builder's operands) a model item, so that the designer can edit it
    /// in the scope of the activity it is placed under. It is never run.
    /// </summary>
    public sealed class ActivityForBinding : CodeActivity
    {
        public InArgument<string> Argument { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
        }
    }

    /// <summary>
    /// The same holder for an argument of any value type.
    /// </summary>
    public sealed class ActivityForBindingArgument<T> : CodeActivity
    {
        public InArgument<T> Argument { get; set; }

        protected override void Execute(CodeActivityContext context)
        {
        }
    }
}
