/*
 * Three abstract task-based activity bases that each carry a Target. Each creates a default Target
 * in its constructor and registers its arguments after the base metadata. Two derive from
 * TaskAsyncCodeActivityWithResult<T> and one from TaskAsyncCodeActivity; only the non-generic one
 * marks Target as a required argument.
 */
using System.Activities;
using System.Activities.Validation;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    public abstract class TargetAsyncActivity<T> : TaskAsyncCodeActivityWithResult<T>, ITargetActivity
    {
        #region Properties

        [Category("Input")]
        public Target Target { get; set; }
        #endregion
        
        public TargetAsyncActivity()
        {
            Target = new Target();
        }

        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // A Target set to null registers nothing and becomes a validation error instead.
            if(Target != null)
            {
                Target.CacheMetadata(metadata);
            }
            else
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }
        }
        #endregion
    }

    /// <summary>
    /// Same behaviour as the generic class, for activities that return no result.
    /// </summary>
    public abstract class TargetAsyncActivity : TaskAsyncCodeActivity, ITargetActivity
    {
        #region Properties

        [Category("Input")]
        [RequiredArgument]
        public Target Target { get; set; }
        #endregion

        public TargetAsyncActivity()
        {
            Target = new Target();
        }
        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            if (Target != null)
            {
                Target.CacheMetadata(metadata);
            }
            else
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }
        }
        #endregion
    }

    /// <summary>
    /// Behaves exactly like TargetAsyncActivity&lt;T&gt;, under a separate name.
    /// </summary>
    public abstract class TargetAsyncActivityWithResult<T> : TaskAsyncCodeActivityWithResult<T>, ITargetActivity
    {
        #region Properties

        [Category("Input")]
        public Target Target { get; set; }
        #endregion

        public TargetAsyncActivityWithResult()
        {
            Target = new Target();
        }
        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Same null check: without a Target the activity fails validation.
            if (Target != null)
            {
                Target.CacheMetadata(metadata);
            }
            else
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }
        }
        #endregion
    }
}
