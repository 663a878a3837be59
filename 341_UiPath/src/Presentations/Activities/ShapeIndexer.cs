using System.Runtime.CompilerServices;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// This class exposes a specific string-based indexer that will be used for encapsulation of a <see cref="IShapeQuickHandle"/> instance.
    /// </summary>
    public class ShapeIndexer : PresentationQuickHandlePart, IShapeIndexer
    {
        private readonly int _slideIndex;

        /// <summary>
        /// The slide index is stored unchecked here; it was validated when the slide handle was
        /// created.
        /// </summary>
        public ShapeIndexer(IQuickHandleParent parent, int slideIndex) : base(parent)
        {
            _slideIndex = slideIndex;
        }

        public IShapeQuickHandle this[string shapeName]
        {
            get
            {
                IPresentation model = Parent.GetPresentation();
                // The shape name is not resolved here; an unknown name fails only when a property
                // of the shape is read.
                return new ShapeQuickHandle(Parent, model.SlideOperations, _slideIndex, shapeName);
            }
        }
    }
}
