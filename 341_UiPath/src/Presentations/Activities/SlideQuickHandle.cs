namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// This class exposes the <see cref="ISlideQuickHandle"/> functionality and encapsulates an internal <see cref="ISlideQuickHandle"/> object.
    /// </summary>
    internal class SlideQuickHandle : PresentationQuickHandlePart, ISlideQuickHandle
    {
        private readonly int _slideIndex;

        internal SlideQuickHandle(IQuickHandleParent parent, int slideIndex) : base(parent)
        {
            // Validating here means a stored slide index was in range when the handle was created,
            // though slides can change afterwards.
            parent.GetPresentation().ValidateSlideIndex(slideIndex);

            _slideIndex = slideIndex;
        }

        /// <summary>
        /// Gets the selected slide's displayed layout.
        /// </summary>
        public string Layout => Parent.GetPresentation().SlideOperations.GetLayout(_slideIndex);

        /// <inheritdoc/>
        public IShapeIndexer Shape => new ShapeIndexer(Parent, _slideIndex);

        /// <inheritdoc/>
        public int ShapeCount => Parent.GetPresentation().SlideOperations.GetShapeCount(_slideIndex);
    }
}
