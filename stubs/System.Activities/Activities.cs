// Stand-in for the workflow runtime's activity and argument types: plain holders, no runtime.
namespace System.Activities
{
    public abstract class Activity
    {
        public string DisplayName { get; set; }
    }

    public abstract class ActivityWithResult : Activity
    {
        public abstract Type ResultType { get; }
    }

    public abstract class Argument
    {
        public Type ArgumentType { get; protected set; } = typeof(object);
        public ActivityWithResult Expression { get; set; }
    }

    public abstract class InArgument : Argument { }
    public class InArgument<T> : InArgument
    {
        public InArgument() => ArgumentType = typeof(T);
        public InArgument(T value) : this() => Expression = new Expressions.Literal<T>(value);
        public InArgument(ActivityWithResult expression) : this() => Expression = expression;
    }

    public abstract class OutArgument : Argument { }
    public class OutArgument<T> : OutArgument
    {
        public OutArgument() => ArgumentType = typeof(T);
    }

    public abstract class InOutArgument : Argument { }
    public class InOutArgument<T> : InOutArgument
    {
        public InOutArgument() => ArgumentType = typeof(T);
    }
}

namespace System.Activities
{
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
        public Literal() { }
        public Literal(T value) => Value = value;
        public T Value { get; set; }
        public override Type ResultType => typeof(T);
    }
}

namespace System.Activities.Validation
{
    public class ValidationResults { }
}

namespace System.Activities.XamlIntegration
{
    /// <summary>An expression that can be written back as its source text.</summary>
    public interface IValueSerializableExpression
    {
        bool CanConvertToString(object context);
        string ConvertToString(object context);
    }
}
