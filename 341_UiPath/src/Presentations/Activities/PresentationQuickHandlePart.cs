using System.ComponentModel;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Provides base class for classes that implement functionality for an <see cref="IPresentationQuickHandle"/> instance.
    /// </summary>
    [Browsable(false)]
    public abstract class PresentationQuickHandlePart
    {
        /// <summary>
        /// Parts hold no presentation themselves; every read goes through the parent, so they
        /// follow its open and closed state.
        /// </summary>
        internal IQuickHandleParent Parent { get; private set; }

        /// <summary>
        /// Initializes a new <see cref="PresentationQuickHandlePart"/> instance.
        /// </summary>
        /// <param name="parent">The parent <see cref="IQuickHandleParent"/> instance.</param>
        protected PresentationQuickHandlePart(IQuickHandleParent parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Sets the parent object.
        /// </summary>
        /// <param name="parent">The parent.</param>
        protected internal void SetParent(IQuickHandleParent parent)
        {
            // Lets a part be re-attached to another parent after it has been created.
            Parent = parent;
        }
    }
}
