// Stand-in for the workflow runtime's activity and argument types: plain holders of an
// argument's expression, with no runtime behind them.
namespace System.Activities
{
    public abstract class Activity { }

    public abstract class ActivityWithResult : Activity { }

    public abstract class Argument
    {
        public ActivityWithResult Expression { get; set; }
    }

    public abstract class InArgument : Argument { }
    public class InArgument<T> : InArgument
    {
        public InArgument() { }

        /// <summary>An argument whose expression is the constant value.</summary>
        public InArgument(T value) => Expression = new Expressions.Literal<T>(value);
    }

    public abstract class OutArgument : Argument { }
    public class OutArgument<T> : OutArgument { }

    public abstract class InOutArgument : Argument { }
    public class InOutArgument<T> : InOutArgument { }

    public sealed class DelegateInArgument<T> : Argument
    {
        public string Name { get; set; }
    }

    public sealed class ActivityFunc<T, TResult> : Activity
    {
        public DelegateInArgument<T> Argument { get; set; }
    }
}

namespace System.Activities.Expressions
{
    public class Literal<T> : ActivityWithResult
    {
        public Literal(T value) => Value = value;
        public T Value { get; set; }
    }
}

namespace System.Activities.Validation
{
    public class ValidationResults { }
}

namespace System.Activities.XamlIntegration
{
    /// <summary>An expression that can be written back as its source text.</summary>
    public interface IValueSerializableExpression { }
}
