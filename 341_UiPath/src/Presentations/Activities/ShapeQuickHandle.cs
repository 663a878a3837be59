using System.Data;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// This class exposes the <see cref="IShapeQuickHandle"/> functionality and encapsulates an internal <see cref="IShapeQuickHandle"/> object.
    /// </summary>
    internal class ShapeQuickHandle : PresentationQuickHandlePart, IShapeQuickHandle
    {
        /// <summary>
        /// The slide operations are captured when the handle is created, so later reads use them
        /// even after the parent reopens.
        /// </summary>
        private readonly ISlideOperations _slideOperations;
        private readonly int _slideIndex;
        private readonly string _shapeName;

        /// <summary>
        /// Gets the shape content as text.
        /// </summary>
        public string Text => _slideOperations.GetText(_slideIndex, _shapeName);

        /// <summary>
        /// Gets the shape content as data table.
        /// </summary>
        public DataTable Table => _slideOperations.GetTable(_slideIndex, _shapeName);

        /// <summary>
        /// Gets the shape text' current font size.
        /// </summary>
        public float FontSize => _slideOperations.GetFontSize(_slideIndex, _shapeName);

        /// <summary>
        /// Gets the shape's zOrder value.
        /// </summary>
        public int ZIndex => _slideOperations.GetZIndex(_slideIndex, _shapeName);

        /// <summary>
        /// Each property reads live from the slide on every access, so nothing is cached and
        /// repeated reads can cost a round trip each.
        /// </summary>
        public ShapeQuickHandle(IQuickHandleParent parent, ISlideOperations slideOperations, int slideIndex, string shapeName) : base(parent)
        {
            _slideOperations = slideOperations;
            _slideIndex = slideIndex;
            _shapeName = shapeName;
        }
    }
}
