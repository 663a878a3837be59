// Stand-in for the workflow object model: activities, arguments, variables and delegates as plain
// holders of their parts, so a workflow can be built, walked and written out. Nothing executes.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace System.Activities
{
    public abstract class Activity
    {
        private string _displayName;

        protected Activity() => _displayName = GetDefaultDisplayName(GetType());

        public string DisplayName
        {
            get => _displayName;
            set => _displayName = value ?? string.Empty;
        }

        /// <summary>The activity's place in its tree ("1", "1.2", ...), set when its metadata is cached.</summary>
        public string Id { get; internal set; }

        /// <summary>The root of the tree the activity was prepared in, set with <see cref="Id"/>.</summary>
        internal Activity RootActivity { get; set; }

        public override string ToString() => Id is null ? DisplayName : $"{Id}: {DisplayName}";

        internal static string GetDefaultDisplayName(Type type)
        {
            var name = type.Name;
            var tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }
    }

    public abstract class ActivityWithResult : Activity
    {
        public Type ResultType => ResultTypeCore;
        protected abstract Type ResultTypeCore { get; }
        public OutArgument Result { get => ResultCore; set => ResultCore = value; }
        protected abstract OutArgument ResultCore { get; set; }
    }

    public abstract class Activity<TResult> : ActivityWithResult
    {
        public new OutArgument<TResult> Result { get; set; }
        protected override Type ResultTypeCore => typeof(TResult);
        protected override OutArgument ResultCore { get => Result; set => Result = (OutArgument<TResult>)value; }

        public static implicit operator Activity<TResult>(Variable variable) => new Expressions.VariableValue<TResult>(variable);
    }

    public abstract class CodeActivity : Activity { }
    public abstract class CodeActivity<TResult> : Activity<TResult> { }
    public abstract class NativeActivity : Activity { }
    public abstract class NativeActivity<TResult> : Activity<TResult> { }

    public enum ArgumentDirection { In, Out, InOut }

    public abstract class Argument
    {
        public const string ResultValue = "Result";

        public Type ArgumentType { get; private protected set; }
        public ArgumentDirection Direction { get; private protected set; }
        public ActivityWithResult Expression { get; set; }
        public int EvaluationOrder { get; set; }

        public static Argument Create(Type type, ArgumentDirection direction)
        {
            var open = direction switch
            {
                ArgumentDirection.In => typeof(InArgument<>),
                ArgumentDirection.Out => typeof(OutArgument<>),
                _ => typeof(InOutArgument<>)
            };
            return (Argument)Activator.CreateInstance(open.MakeGenericType(type));
        }

        public static Argument CreateReference(Argument argumentToReference, string referencedArgumentName) =>
            throw new NotSupportedException("Argument references need the workflow runtime.");
    }

    public abstract class InArgument : Argument
    {
        protected InArgument() => Direction = ArgumentDirection.In;

        public static InArgument CreateReference(InArgument argumentToReference, string referencedArgumentName) =>
            throw new NotSupportedException("Argument references need the workflow runtime.");
    }

    public class InArgument<T> : InArgument
    {
        public InArgument() => ArgumentType = typeof(T);
        public InArgument(T constValue) : this() => Expression = new Expressions.Literal<T>(constValue);
        public InArgument(Activity<T> expression) : this() => Expression = expression;
        public InArgument(Variable variable) : this() => Expression = variable is null ? null : new Expressions.VariableValue<T>(variable);
        public InArgument(DelegateArgument delegateArgument) : this() => Expression = delegateArgument is null ? null : new Expressions.DelegateArgumentValue<T>(delegateArgument);

        public new Activity<T> Expression
        {
            get => (Activity<T>)base.Expression;
            set => base.Expression = value;
        }

        public static implicit operator InArgument<T>(T constValue) => new(constValue);
        public static implicit operator InArgument<T>(Activity<T> expression) => new(expression);
        public static implicit operator InArgument<T>(Variable variable) => new(variable);
        public static implicit operator InArgument<T>(DelegateArgument delegateArgument) => new(delegateArgument);
    }

    public abstract class OutArgument : Argument
    {
        protected OutArgument() => Direction = ArgumentDirection.Out;
    }

    public class OutArgument<T> : OutArgument
    {
        public OutArgument() => ArgumentType = typeof(T);
        public OutArgument(Activity<Location<T>> expression) : this() => Expression = expression;
        public OutArgument(Variable variable) : this() => Expression = variable is null ? null : new Expressions.VariableReference<T>(variable);
        public OutArgument(DelegateArgument delegateArgument) : this() => Expression = delegateArgument is null ? null : new Expressions.DelegateArgumentReference<T>(delegateArgument);

        public new Activity<Location<T>> Expression
        {
            get => (Activity<Location<T>>)base.Expression;
            set => base.Expression = value;
        }

        public static implicit operator OutArgument<T>(Activity<Location<T>> expression) => new(expression);
        public static implicit operator OutArgument<T>(Variable variable) => new(variable);
        public static implicit operator OutArgument<T>(DelegateArgument delegateArgument) => new(delegateArgument);
    }

    public abstract class InOutArgument : Argument
    {
        protected InOutArgument() => Direction = ArgumentDirection.InOut;
    }

    public class InOutArgument<T> : InOutArgument
    {
        public InOutArgument() => ArgumentType = typeof(T);
        public InOutArgument(Activity<Location<T>> expression) : this() => Expression = expression;
        public InOutArgument(Variable variable) : this() => Expression = variable is null ? null : new Expressions.VariableReference<T>(variable);

        public new Activity<Location<T>> Expression
        {
            get => (Activity<Location<T>>)base.Expression;
            set => base.Expression = value;
        }

        public static implicit operator InOutArgument<T>(Activity<Location<T>> expression) => new(expression);
        public static implicit operator InOutArgument<T>(Variable variable) => new(variable);
    }

    public abstract class Location
    {
        public Type LocationType => LocationTypeCore;
        protected abstract Type LocationTypeCore { get; }
        public object Value { get => ValueCore; set => ValueCore = value; }
        protected abstract object ValueCore { get; set; }
    }

    public class Location<T> : Location
    {
        public new T Value { get; set; }
        protected override Type LocationTypeCore => typeof(T);
        protected override object ValueCore { get => Value; set => Value = (T)value; }
    }

    /// <summary>A named, typed place that expressions can read or write: a variable, argument or delegate argument.</summary>
    public abstract class LocationReference
    {
        public string Name => NameCore;
        public Type Type => TypeCore;
        protected abstract string NameCore { get; }
        protected abstract Type TypeCore { get; }
    }

    public abstract class LocationReferenceEnvironment
    {
        public LocationReferenceEnvironment Parent { get; protected set; }
        public Activity Root { get; protected set; }
        public abstract IEnumerable<LocationReference> GetLocationReferences();
        public abstract bool IsVisible(LocationReference locationReference);
        public abstract bool TryGetLocationReference(string name, out LocationReference result);
    }

    [Flags]
    public enum VariableModifiers { None = 0, ReadOnly = 1, Mapped = 2 }

    public abstract class Variable : LocationReference
    {
        private protected Variable() { }

        public new string Name { get; set; }
        public new Type Type => TypeCore;
        public ActivityWithResult Default { get => DefaultCore; set => DefaultCore = value; }
        private protected abstract ActivityWithResult DefaultCore { get; set; }
        public VariableModifiers Modifiers { get; set; }
        protected override string NameCore => Name;

        public static Variable Create(string name, Type type, VariableModifiers modifiers)
        {
            var variable = (Variable)Activator.CreateInstance(typeof(Variable<>).MakeGenericType(type));
            variable.Name = name;
            variable.Modifiers = modifiers;
            return variable;
        }
    }

    public sealed class Variable<T> : Variable
    {
        public Variable() { }
        public Variable(string name) => Name = name;
        public Variable(string name, T defaultValue) : this(name) => Default = new Expressions.Literal<T>(defaultValue);
        public Variable(string name, Activity<T> defaultExpression) : this(name) => Default = defaultExpression;

        public new Activity<T> Default { get; set; }
        private protected override ActivityWithResult DefaultCore { get => Default; set => Default = (Activity<T>)value; }
        protected override Type TypeCore => typeof(T);
    }

    public abstract class DelegateArgument : LocationReference
    {
        private protected DelegateArgument() { }

        public new string Name { get; set; }
        public ArgumentDirection Direction { get; private protected set; }
        protected override string NameCore => Name;
    }

    public abstract class DelegateInArgument : DelegateArgument
    {
        private protected DelegateInArgument() => Direction = ArgumentDirection.In;
    }

    public sealed class DelegateInArgument<T> : DelegateInArgument
    {
        public DelegateInArgument() { }
        public DelegateInArgument(string name) => Name = name;
        protected override Type TypeCore => typeof(T);
    }

    public abstract class DelegateOutArgument : DelegateArgument
    {
        private protected DelegateOutArgument() => Direction = ArgumentDirection.Out;
    }

    public sealed class DelegateOutArgument<T> : DelegateOutArgument
    {
        public DelegateOutArgument() { }
        public DelegateOutArgument(string name) => Name = name;
        protected override Type TypeCore => typeof(T);
    }

    /// <summary>An activity body with its own arguments, run by the activity that holds it.</summary>
    public abstract class ActivityDelegate
    {
        public string DisplayName { get; set; }
        public Activity Handler { get; set; }

        protected internal virtual DelegateOutArgument GetResultArgument() => null;

        public override string ToString() => DisplayName ?? GetType().Name;
    }

    public sealed class ActivityAction : ActivityDelegate { }
    public sealed class ActivityAction<T> : ActivityDelegate { public DelegateInArgument<T> Argument { get; set; } }
    public sealed class ActivityAction<T1, T2> : ActivityDelegate
    {
        public DelegateInArgument<T1> Argument1 { get; set; }
        public DelegateInArgument<T2> Argument2 { get; set; }
    }
    public sealed class ActivityAction<T1, T2, T3> : ActivityDelegate
    {
        public DelegateInArgument<T1> Argument1 { get; set; }
        public DelegateInArgument<T2> Argument2 { get; set; }
        public DelegateInArgument<T3> Argument3 { get; set; }
    }

    public sealed class ActivityFunc<TResult> : ActivityDelegate
    {
        public DelegateOutArgument<TResult> Result { get; set; }
        protected internal override DelegateOutArgument GetResultArgument() => Result;
    }
    public sealed class ActivityFunc<T, TResult> : ActivityDelegate
    {
        public DelegateInArgument<T> Argument { get; set; }
        public DelegateOutArgument<TResult> Result { get; set; }
        protected internal override DelegateOutArgument GetResultArgument() => Result;
    }
    public sealed class ActivityFunc<T1, T2, TResult> : ActivityDelegate
    {
        public DelegateInArgument<T1> Argument1 { get; set; }
        public DelegateInArgument<T2> Argument2 { get; set; }
        public DelegateOutArgument<TResult> Result { get; set; }
        protected internal override DelegateOutArgument GetResultArgument() => Result;
    }

    /// <summary>An argument or property declared by an activity built at design time.</summary>
    public class DynamicActivityProperty
    {
        public string Name { get; set; }
        public Type Type { get; set; }
        public object Value { get; set; }
        public Collection<Attribute> Attributes { get; } = new();

        public override string ToString() => Type is null ? Name : $"{Type.Name} {Name}";
    }

    public sealed class DynamicActivityPropertyCollection : Collections.ObjectModel.KeyedCollection<string, DynamicActivityProperty>
    {
        protected override string GetKeyForItem(DynamicActivityProperty item) => item.Name;
    }

    /// <summary>The design-time form of a workflow: its name, arguments and body.</summary>
    public sealed class ActivityBuilder
    {
        public string Name { get; set; }
        public Collection<Attribute> Attributes { get; } = new();
        public KeyedCollection<string, DynamicActivityProperty> Properties { get; } = new DynamicActivityPropertyCollection();
        public Collection<Constraint> Constraints { get; } = new();
        public Version ImplementationVersion { get; set; }
        public Activity Implementation { get; set; }
    }

    /// <summary>A workflow whose arguments are declared as data.</summary>
    public sealed class DynamicActivity : Activity
    {
        public string Name { get; set; }
        public Collection<Attribute> Attributes { get; } = new();
        public KeyedCollection<string, DynamicActivityProperty> Properties { get; } = new DynamicActivityPropertyCollection();
        public Collection<Constraint> Constraints { get; } = new();
        public Version ImplementationVersion { get; set; }
        public Func<Activity> Implementation { get; set; }
    }

    public abstract class Constraint : NativeActivity { }

    /// <summary>Marks an argument that a caller must bind.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredArgumentAttribute : Attribute { }

    /// <summary>The context an activity runs in; no runtime creates one in this build.</summary>
    public class ActivityContext
    {
        /// <summary>A workflow extension of the run; there is no runtime here, so a context has none.</summary>
        public T GetExtension<T>() where T : class => null;
    }

    /// <summary>Walks an activity tree through the public members that hold activities.</summary>
    public static class WorkflowInspectionServices
    {
        /// <summary>The activities directly below <paramref name="activity"/>: bodies, children, delegate handlers, flow and state nodes.</summary>
        public static IEnumerable<Activity> GetActivities(Activity activity)
        {
            ArgumentNullException.ThrowIfNull(activity);
            var seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            if (activity is DynamicActivity dynamic && dynamic.Implementation?.Invoke() is { } body)
            {
                if (seen.Add(body)) yield return body;
            }

            foreach (var property in activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetIndexParameters().Length > 0 || property.Name == nameof(Activity<object>.Result)) continue;
                foreach (var child in ChildrenOf(property.GetValue(activity), 0))
                {
                    if (seen.Add(child)) yield return child;
                }
            }
        }

        /// <summary>Numbers the tree's activities ("1", "1.1", ...) as the runtime does when it prepares a workflow.</summary>
        public static void CacheMetadata(Activity rootActivity)
        {
            ArgumentNullException.ThrowIfNull(rootActivity);
            AssignIds(rootActivity, rootActivity, "1", new HashSet<Activity>(ReferenceEqualityComparer.Instance));
        }

        private static void AssignIds(Activity root, Activity activity, string id, HashSet<Activity> visited)
        {
            if (!visited.Add(activity)) return;
            activity.Id = id;
            activity.RootActivity = root;
            var index = 1;
            foreach (var child in GetActivities(activity))
            {
                AssignIds(root, child, id + "." + index++, visited);
            }
        }

        private static IEnumerable<Activity> ChildrenOf(object value, int depth)
        {
            switch (value)
            {
                case null or string:
                    yield break;
                case Activity child:
                    yield return child;
                    break;
                case ActivityDelegate del when del.Handler is not null:
                    yield return del.Handler;
                    break;
                case Argument argument when argument.Expression is not null:
                    yield return argument.Expression;
                    break;
                case Variable variable when variable.Default is not null:
                    yield return variable.Default;
                    break;
                case Statements.FlowNode or Statements.State or Statements.Transition when depth < 4:
                    foreach (var property in value.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (property.GetIndexParameters().Length > 0 || typeof(Statements.FlowNode).IsAssignableFrom(property.PropertyType)
                            || property.PropertyType == typeof(Statements.State)) continue;
                        foreach (var inner in ChildrenOf(property.GetValue(value), depth + 1)) yield return inner;
                    }
                    break;
                case Collections.IDictionary dictionary when depth < 4:
                    foreach (var item in dictionary.Values)
                        foreach (var inner in ChildrenOf(item, depth + 1)) yield return inner;
                    break;
                case Collections.IEnumerable items when depth < 4:
                    foreach (var item in items)
                        foreach (var inner in ChildrenOf(item, depth + 1)) yield return inner;
                    break;
            }
        }
    }
}

namespace System.Activities.Validation
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    public class ValidationError
    {
        public ValidationError(string message) => Message = message;
        public string Message { get; }
    }

    public class ValidationResults
    {
        public ValidationResults(IEnumerable<ValidationError> errors) => Errors = errors.ToList().AsReadOnly();
        public ValidationResults() : this(Array.Empty<ValidationError>()) { }
        public IReadOnlyCollection<ValidationError> Errors { get; }
    }

    /// <summary>
    /// Checks an activity tree without running it: every argument property marked required must hold an
    /// argument with an expression.
    /// </summary>
    public static class ActivityValidationServices
    {
        public static ValidationResults Validate(Activity toValidate)
        {
            var errors = new List<ValidationError>();
            var seen = new HashSet<Activity>();
            var pending = new Stack<Activity>();
            pending.Push(toValidate);
            while (pending.Count > 0)
            {
                var activity = pending.Pop();
                if (activity == null || !seen.Add(activity)) continue;
                foreach (var property in activity.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetCustomAttribute<RequiredArgumentAttribute>() == null || !typeof(Argument).IsAssignableFrom(property.PropertyType)) continue;
                    if (property.GetValue(activity) is not Argument { Expression: not null })
                    {
                        errors.Add(new ValidationError($"Value for a required activity argument '{property.Name}' was not supplied."));
                    }
                }
                foreach (var child in WorkflowInspectionServices.GetActivities(activity)) pending.Push(child);
            }
            return new ValidationResults(errors);
        }
    }
}
