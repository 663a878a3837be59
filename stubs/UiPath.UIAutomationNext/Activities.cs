// Stand-in for the UI-automation library's activity base (see the csproj): what part 275's activity derives from
// and overrides. No UI driver runs here: the base resolves its services from the resolver that the host hands in.
using System.Activities;
using System.Runtime.CompilerServices;
using UiPath.UIAutomationNext.Contracts;
using UiPath.UIAutomationNext.Enums;

[assembly: InternalsVisibleTo("UiPath.TorvaVio.DocumentClassification")]
[assembly: InternalsVisibleTo("UiPath.Semantic.Activities")]
[assembly: InternalsVisibleTo("UiPath.ClipboardAI")]

namespace UiPath.UIAutomationNext.Activities
{
    /// <summary>The activity context, as the activities' code reads it.</summary>
    public interface IActivityContextWrapper
    {
        ActivityContext Context { get; }
    }

    /// <summary>The target application and node that an activity runs against.</summary>
    public interface IRuntimeContext
    {
        CancellationToken Token { get; }

        /// <summary>The target node, once the host has found it (null until then).</summary>
        IUiNodeX Node { get; set; }
    }

    /// <summary>The runtime context of one execution.</summary>
    public class RuntimeContext : IRuntimeContext
    {
        public RuntimeContext(IActivityContextWrapper activityContext, CancellationToken token)
        {
            ActivityContext = activityContext;
            Token = token;
        }

        public IActivityContextWrapper ActivityContext { get; }

        public CancellationToken Token { get; }

        public IUiNodeX Node { get; set; }
    }

    /// <summary>What an activity's execution ended with.</summary>
    public class ActivityResult
    {
        public ActivityResult(IRuntimeContext runtimeContext, IUiNodeX node)
        {
            RuntimeContext = runtimeContext;
            Node = node;
        }

        public IRuntimeContext RuntimeContext { get; }

        public IUiNodeX Node { get; }
    }

    /// <summary>What an activity's execution ended with, and the value it produced.</summary>
    public class ActivityResult<T> : ActivityResult
    {
        public ActivityResult(IRuntimeContext runtimeContext, IUiNodeX node, T value) : base(runtimeContext, node)
        {
            Value = value;
        }

        public T Value { get; }
    }

    /// <summary>
    /// Base of the activities that act on a target: it resolves the activity's services, prepares the runtime
    /// context, searches the target node and ends the execution.
    /// </summary>
    public abstract class TargetBase : AsyncCodeActivity
    {
        public virtual InArgument<bool> ContinueOnError { get; set; }

        public InArgument<double> DelayAfter { get; set; }

        protected Lazy<T> CreateService<T>(IServiceResolver resolver) where T : class
        {
            return new Lazy<T>(() => (resolver ?? throw new InvalidOperationException("No service resolver was handed in.")).Get<T>());
        }

        internal abstract Task<ActivityResult> ExecuteAsync(IActivityContextWrapper context, CancellationToken cancellationToken);

        /// <summary>The runtime context of this execution.</summary>
        protected virtual IRuntimeContext PrepareRuntimeContext(IActivityContextWrapper context, CancellationToken cancellationToken) =>
            new RuntimeContext(context, cancellationToken);

        /// <summary>
        /// The target node of the execution. No UI driver runs here: the node is the one that the host put in the
        /// runtime context (null when it put none).
        /// </summary>
        protected virtual Task<IUiNodeX> SearchNodeAsync(IRuntimeContext runtimeContext, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(runtimeContext?.Node);
        }

        /// <summary>Starts the activity's execution as a task that the workflow runtime waits for.</summary>
        protected override IAsyncResult BeginExecute(AsyncCodeActivityContext context, AsyncCallback callback, object state)
        {
            var cancellation = new CancellationTokenSource();
            context.UserState = cancellation;
            var task = ExecuteAsync(new ActivityContextWrapper(context), cancellation.Token);
            var completion = new TaskCompletionSource<ActivityResult>(state);
            task.ContinueWith(t =>
            {
                if (t.IsFaulted) completion.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled) completion.TrySetCanceled();
                else completion.TrySetResult(t.Result);
                callback?.Invoke(completion.Task);
            }, TaskScheduler.Default);
            return completion.Task;
        }

        /// <summary>Ends the execution: the activity's own end handling gets the result.</summary>
        protected override void EndExecute(AsyncCodeActivityContext context, IAsyncResult result)
        {
            var task = (Task<ActivityResult>)result;
            (context.UserState as CancellationTokenSource)?.Dispose();
            OnEndExecute(context, task.GetAwaiter().GetResult());
        }

        /// <summary>Cancels the running execution.</summary>
        protected override void Cancel(AsyncCodeActivityContext context)
        {
            (context.UserState as CancellationTokenSource)?.Cancel();
        }

        private sealed class ActivityContextWrapper : IActivityContextWrapper
        {
            public ActivityContextWrapper(ActivityContext context)
            {
                Context = context;
            }

            public ActivityContext Context { get; }
        }

        internal virtual void OnEndExecute(ActivityContext context, ActivityResult result)
        {
        }
    }
}

namespace UiPath.UIAutomationNext.Activities.Attributes
{
    /// <summary>The activity type that an activity selects its target for.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityTypeAttributeAttribute : Attribute
    {
        public ActivityTypeAttributeAttribute(SelectionActivityType activityType)
        {
            ActivityType = activityType;
        }

        public SelectionActivityType ActivityType { get; }
    }

    /// <summary>How a target is required.</summary>
    public enum TargetRequireMode { Default, ImageBased }

    /// <summary>The target options of an activity.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ActivityOptionsAttribute : Attribute
    {
        public bool IsOffsetPointEnabled { get; set; }

        public bool IsAppCardOptional { get; set; }

        public bool IsApplicationAreaValidTarget { get; set; }

        public TargetRequireMode TargetMode { get; set; }

        public bool RequiresForeground { get; set; }
    }

    /// <summary>The activity's category, read from the resources.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class LocalizedActivityCategoryAttribute : Attribute
    {
    }
}
