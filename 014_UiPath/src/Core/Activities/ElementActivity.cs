/*
 * Provides two abstract bases for activities that act on a UI element, one without a result and
 * one with a typed result. Both create an empty Target in the constructor. During metadata
 * caching, each reports a validation error if Target was set to null, and otherwise lets the
 * Target register its own metadata.
 */
using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    public abstract class ElementActivity : Activity, ITargetActivity
    {
        [Category("Common")]
        public InArgument<bool> ContinueOnError { get; set; }

        [Category("Input")]
        public Target Target { get; set; }

        #region Constructors

        public ElementActivity() : base()
        {
            this.Target = new Target();
        }
        #endregion

        #region Protected Methods

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (this.Target == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }
            else
            {
                this.Target.CacheMetadata(metadata);
            }
        }
        #endregion
    }

    /// <summary>
    /// Mirrors ElementActivity for activities that return a value of type T. Deriving from
    /// Activity&lt;T&gt; carries the result, so the shared logic is repeated here.
    /// </summary>
    public abstract class ElementActivityWithResult<T> : Activity<T>, ITargetActivity
    {
        [Category("Input")]
        public Target Target { get; set; }

        #region Constructors

        public ElementActivityWithResult() : base()
        {
            this.Target = new Target();
        }
        #endregion

        #region Protected Methods

        protected override void CacheMetadata(ActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (this.Target == null)
            {
                metadata.AddValidationError(new PropertyNotSetException("Target"));
            }
            else
            {
                this.Target.CacheMetadata(metadata);
            }
        }
        #endregion
    }
}
