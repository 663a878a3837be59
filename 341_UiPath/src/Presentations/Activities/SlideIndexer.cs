using System.Runtime.CompilerServices;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// This class exposes a specific integer-based indexer that will be used for encapsulation of a <see cref="ISlideQuickHandle"/> instance.
    /// </summary>
    public class SlideIndexer : PresentationQuickHandlePart, ISlideIndexer
    {
        /// <summary>
        /// Creating a slide handle validates the index right away, so an out-of-range index fails
        /// at indexing time rather than on first read.
        /// </summary>
        internal SlideIndexer(IQuickHandleParent parent) : base(parent)
        { }

        /// <inheritdoc/>
        public ISlideQuickHandle this[int index] => new SlideQuickHandle(Parent, index);

        /// <inheritdoc/>
        public int Count => Parent.GetPresentation().NumberOfSlides;
    }
}
