using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using System.Linq;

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

        protected abstract void ExecuteDoWork(ActivityContext context, TDescriptor descriptor);

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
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
                ExecuteDoWork(context, descriptor);
                return;
            }

            context.ScheduleActivity(Body, (completedContext, _) => ExecuteDoWork(completedContext, descriptor));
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
