using System;
using System.Activities;
using System.Activities.Hosting;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.Shared.Activities
{
    /// <summary>
    /// A parent whose "Do" block holds child activities of <typeparamref name="TChild"/>. It runs
    /// them with one new descriptor (an execution property that each child reads), then does its
    /// work with what they put in it.
    /// </summary>
    public abstract class BaseParentActivityWithDescriptor<TChild, TDescriptor> : NativeActivity
        where TChild : Activity
        where TDescriptor : class, new()
    {
        private readonly bool _usagePattern;

        /// <param name="usagePattern">The activity is used through its children: it needs at least one.</param>
        protected BaseParentActivityWithDescriptor(bool usagePattern)
        {
            _usagePattern = usagePattern;
            Body = new Sequence { DisplayName = DoDisplayName };
        }

        [Browsable(false)]
        public Sequence Body { get; set; }

        /// <summary>The display name of the "Do" block.</summary>
        protected abstract string DoDisplayName { get; }

        /// <summary>The validation error of a parent that needs children and has none.</summary>
        protected abstract string NoChildActivitiesFoundError { get; }

        /// <summary>The name that the descriptor is handed to the children under.</summary>
        internal static string DescriptorPropertyName => typeof(TDescriptor).FullName;

        protected abstract void ValidateArguments(ActivityContext context);

        /// <summary>The parent's work, once the children have filled the descriptor.</summary>
        protected virtual void ExecuteDoWork(ActivityContext context, TDescriptor descriptor)
        {
        }

        /// <summary>
        /// The parent's work when it runs off the workflow thread; null when there is none. The
        /// callback that the task ends with runs back on the workflow thread.
        /// </summary>
        protected virtual Task<Action<NativeActivityContext>> ExecuteDoWorkAsync(ActivityContext context, TDescriptor descriptor) => null;

        /// <summary>Changes the filled descriptor just before the parent's work runs.</summary>
        protected virtual void ModifyDescriptorBeforeExecution(TDescriptor descriptor)
        {
        }

        /// <summary>The child activities of <typeparamref name="TChild"/> in the parent's "Do" block.</summary>
        public static IEnumerable<Activity> GetChildren(Activity activity)
            => (activity as BaseParentActivityWithDescriptor<TChild, TDescriptor>)?.Body?.Activities.OfType<TChild>() ?? Enumerable.Empty<Activity>();

        protected override bool CanInduceIdle => true;

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            metadata.AddDefaultExtensionProvider(() => new BookmarkResumer());
            if (_usagePattern && (Body == null || !Body.Activities.OfType<TChild>().Any()))
            {
                metadata.AddValidationError(NoChildActivitiesFoundError);
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            ValidateArguments(context);
            var descriptor = new TDescriptor();
            context.Properties.Add(DescriptorPropertyName, descriptor);
            if (Body == null)
            {
                DoWork(context, descriptor);
                return;
            }

            context.ScheduleActivity(Body, (completedContext, _) => DoWork(completedContext, descriptor));
        }

        private void DoWork(NativeActivityContext context, TDescriptor descriptor)
        {
            ModifyDescriptorBeforeExecution(descriptor);
            ExecuteDoWork(context, descriptor);
            var work = ExecuteDoWorkAsync(context, descriptor);
            if (work == null)
            {
                return;
            }

            var resumption = context.GetExtension<BookmarkResumer>();
            var bookmark = context.CreateBookmark((resumeContext, _, value) =>
            {
                var task = (Task<Action<NativeActivityContext>>)value;
                // Rethrows the work's own exception, not the aggregate.
                task.GetAwaiter().GetResult()?.Invoke(resumeContext);
            });
            work.ContinueWith(t => resumption.Resume(bookmark, t));
        }

        /// <summary>Resumes a bookmark of the running workflow from another thread.</summary>
        private sealed class BookmarkResumer : IWorkflowInstanceExtension
        {
            private WorkflowInstanceProxy _instance;

            public IEnumerable<object> GetAdditionalExtensions() => null;

            public void SetInstance(WorkflowInstanceProxy instance) => _instance = instance;

            public void Resume(Bookmark bookmark, object value)
                => _instance.BeginResumeBookmark(bookmark, value, result => _instance.EndResumeBookmark(result), null);
        }
    }

    /// <summary>
    /// A child that adds its part to the descriptor of the parent it stands in; the child states
    /// its own parent constraint.
    /// </summary>
    public abstract class BaseChildActivityWithDescriptor<TDescriptor> : NativeActivity
        where TDescriptor : class
    {
        protected abstract void ValidateArguments(ActivityContext context);

        protected abstract void ExecuteDoWork(ActivityContext context, TDescriptor descriptor);

        protected override void Execute(NativeActivityContext context)
        {
            ValidateArguments(context);
            ExecuteDoWork(context, (TDescriptor)context.Properties.Find(typeof(TDescriptor).FullName));
        }
    }

    /// <summary>
    /// A child that must stand inside a <typeparamref name="TParent"/>; it adds its part to the
    /// parent's descriptor.
    /// </summary>
    public abstract class BaseChildActivityWithDescriptor<TParent, TDescriptor> : NativeActivity
        where TParent : Activity
        where TDescriptor : class
    {
        protected BaseChildActivityWithDescriptor()
        {
            Constraints.Add(ActivityConstraints.HasParentType<Activity, TParent>(ActivityInScopeValidationMessage));
        }

        /// <summary>The validation error of a child outside its parent.</summary>
        protected abstract string ActivityInScopeValidationMessage { get; }

        protected abstract void ValidateArguments(ActivityContext context);

        protected abstract void ExecuteDoWork(ActivityContext context, TDescriptor descriptor);

        protected override void Execute(NativeActivityContext context)
        {
            ValidateArguments(context);
            ExecuteDoWork(context, (TDescriptor)context.Properties.Find(typeof(TDescriptor).FullName));
        }
    }
}
