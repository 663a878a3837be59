// Stand-in for the workflow object model: activities, arguments, variables and delegates as plain
// holders of their parts, so a workflow can be built, walked, validated and written out. Nothing
// executes: a context only holds the values set on arguments, and an activity's metadata step only
// reports its validation errors.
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

        /// <summary>The activity's validation constraints, kept as data (no runtime evaluates them here).</summary>
        protected Collection<Constraint> Constraints { get; } = new();

        /// <summary>Runs the activity's own metadata step, which reports its validation errors.</summary>
        internal virtual void CollectValidationErrors(List<Validation.ValidationError> errors) { }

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
    public abstract class NativeActivity : Activity
    {
        protected virtual void CacheMetadata(NativeActivityMetadata metadata) { }
        protected virtual void Execute(NativeActivityContext context) { }
        internal override void CollectValidationErrors(List<Validation.ValidationError> errors) => CacheMetadata(new NativeActivityMetadata(errors));
    }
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

        public object Get(ActivityContext context) => context.GetValueCore<object>(this);
        public void Set(ActivityContext context, object value) => context.SetValue(this, value);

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

        public InArgument(Linq.Expressions.Expression<Func<ActivityContext, T>> expression) : this() => Expression = new Expressions.LambdaValue<T>(expression);

        /// <summary>The argument's value in the context: what the context holds for it, else its literal value.</summary>
        public new T Get(ActivityContext context) => context.GetValue(this);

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

        public new T Get(ActivityContext context) => context.GetValue(this);
        public void Set(ActivityContext context, T value) => context.SetValue(this, value);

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

        public T Get(ActivityContext context) => context.GetValueCore<T>(this);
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
        public new Collection<Constraint> Constraints { get; } = new();
        public Version ImplementationVersion { get; set; }
        public Func<Activity> Implementation { get; set; }
    }

    public abstract class Constraint : NativeActivity { }

    /// <summary>A check of an activity of type T, written as a body that gets the activity and the validation context.</summary>
    public sealed class Constraint<T> : Constraint
    {
        public ActivityAction<T, Validation.ValidationContext> Body { get; set; }
    }

    /// <summary>Marks an argument that a caller must bind.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class RequiredArgumentAttribute : Attribute { }

    /// <summary>
    /// The context an activity runs in; no runtime creates one in this build. It holds the values set on
    /// arguments; an argument that was not set gives its literal value.
    /// </summary>
    public class ActivityContext
    {
        private readonly Dictionary<object, object> _values = new(ReferenceEqualityComparer.Instance);

        /// <summary>A workflow extension of the run; there is no runtime here, so a context has none.</summary>
        public T GetExtension<T>() where T : class => null;

        public Guid WorkflowInstanceId { get; } = Guid.NewGuid();

        /// <summary>The variables and delegate arguments in scope, as properties.</summary>
        public WorkflowDataContext DataContext { get; } = new();

        public T GetValue<T>(InArgument<T> argument) => GetValueCore<T>(argument);

        public T GetValue<T>(OutArgument<T> argument) => GetValueCore<T>(argument);

        public void SetValue<T>(OutArgument<T> argument, T value) => SetValue((Argument)argument, value);

        /// <summary>Sets the value of an argument or delegate argument in this context.</summary>
        public void SetValue(object argument, object value)
        {
            ArgumentNullException.ThrowIfNull(argument);
            _values[argument] = value;
        }

        internal T GetValueCore<T>(object argument)
        {
            if (argument is null) return default;
            if (_values.TryGetValue(argument, out var value)) return (T)value;
            return argument is Argument { Expression: var expression } ? expression switch
            {
                null => default,
                Expressions.Literal<T> literal => literal.Value,
                _ when expression.GetType().IsGenericType && expression.GetType().GetGenericTypeDefinition() == typeof(Expressions.Literal<>) =>
                    (T)expression.GetType().GetProperty(nameof(Expressions.Literal<T>.Value)).GetValue(expression),
                _ => throw new NotSupportedException("Evaluating an expression needs the workflow runtime.")
            } : default;
        }
    }

    /// <summary>The data in scope of an activity (variables and delegate arguments) as named properties.</summary>
    public sealed class WorkflowDataContext : ComponentModel.CustomTypeDescriptor
    {
        public override ComponentModel.PropertyDescriptorCollection GetProperties() => new(Array.Empty<ComponentModel.PropertyDescriptor>());
    }

    public class CodeActivityContext : ActivityContext { }

    public sealed class AsyncCodeActivityContext : CodeActivityContext
    {
        public bool IsCancellationRequested { get; internal set; }
        public bool IsCanceled { get; private set; }
        public void MarkCanceled() => IsCanceled = true;
    }

    public class NativeActivityContext : ActivityContext
    {
        internal NativeActivityContext() { }

        public ActivityInstance ScheduleAction<T>(ActivityAction<T> activityAction, T argument, CompletionCallback onCompleted = null, FaultCallback onFaulted = null) =>
            throw new NotSupportedException("Scheduling a child needs the workflow runtime.");
    }

    public sealed class NativeActivityFaultContext : NativeActivityContext
    {
        internal NativeActivityFaultContext() { }

        public void CancelChildren() => throw new NotSupportedException("Cancelling children needs the workflow runtime.");
    }

    /// <summary>A run of an activity, which the runtime hands to completion and fault callbacks.</summary>
    public sealed class ActivityInstance
    {
        internal ActivityInstance(Activity activity) => Activity = activity;
        public Activity Activity { get; }
    }

    public delegate void CompletionCallback(NativeActivityContext context, ActivityInstance completedInstance);
    public delegate void FaultCallback(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom);

    /// <summary>The metadata step of a code activity: where it reports its validation errors.</summary>
    public readonly struct CodeActivityMetadata
    {
        private readonly List<Validation.ValidationError> _errors;
        internal CodeActivityMetadata(List<Validation.ValidationError> errors) => _errors = errors;
        public void AddValidationError(string validationErrorMessage) => AddValidationError(new Validation.ValidationError(validationErrorMessage));
        public void AddValidationError(Validation.ValidationError validationError) => _errors.Add(validationError);
    }

    /// <summary>The metadata step of a native activity: where it reports its validation errors.</summary>
    public readonly struct NativeActivityMetadata
    {
        private readonly List<Validation.ValidationError> _errors;
        internal NativeActivityMetadata(List<Validation.ValidationError> errors) => _errors = errors;
        public void AddValidationError(string validationErrorMessage) => AddValidationError(new Validation.ValidationError(validationErrorMessage));
        public void AddValidationError(Validation.ValidationError validationError) => _errors.Add(validationError);
    }

    /// <summary>An activity whose work runs in the Begin/End pattern while the workflow goes on.</summary>
    public abstract class AsyncCodeActivity : Activity
    {
        protected virtual void CacheMetadata(CodeActivityMetadata metadata) { }
        protected abstract IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state);
        protected abstract void EndExecute(AsyncCodeActivityContext context, IAsyncResult result);
        internal override void CollectValidationErrors(List<Validation.ValidationError> errors) => CacheMetadata(new CodeActivityMetadata(errors));
    }

    /// <summary>Names the group of arguments that belong together; arguments of different groups exclude each other.</summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public sealed class OverloadGroupAttribute : Attribute
    {
        public OverloadGroupAttribute(string groupName) => GroupName = groupName;
        public string GroupName { get; }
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
        public ValidationError(string message, bool isWarning) : this(message) => IsWarning = isWarning;
        public string Message { get; }
        public bool IsWarning { get; }
    }

    /// <summary>What a constraint is checked in.</summary>
    public sealed class ValidationContext { }

    /// <summary>The activities that hold the checked activity, nearest first.</summary>
    public sealed class GetParentChain : CodeActivity<IEnumerable<Activity>>
    {
        public InArgument<ValidationContext> ValidationContext { get; set; }
    }

    /// <summary>Reports Message as a validation error (or warning) when Assertion is false.</summary>
    public sealed class AssertValidation : CodeActivity
    {
        public InArgument<bool> Assertion { get; set; }
        public InArgument<string> Message { get; set; }
        public InArgument<bool> IsWarning { get; set; }
        public InArgument<string> PropertyName { get; set; }
    }

    public class ValidationResults
    {
        public ValidationResults(IEnumerable<ValidationError> errors) => Errors = errors.ToList().AsReadOnly();
        public ValidationResults() : this(Array.Empty<ValidationError>()) { }
        public IReadOnlyCollection<ValidationError> Errors { get; }
    }

    /// <summary>
    /// Checks an activity tree without running it: every argument property marked required must hold an
    /// argument with an expression, and each activity's metadata step reports its own errors. Constraints
    /// are not evaluated (that needs the runtime).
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
                activity.CollectValidationErrors(errors);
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
