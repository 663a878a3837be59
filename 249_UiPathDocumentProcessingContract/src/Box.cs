namespace UiPath.DocumentProcessing.Contracts
{
    /// <summary>
    /// An axis-aligned area on a page: top-left corner and size, in the page's own units.
    /// </summary>
    public sealed class Box
    {
        public double Top { get; }
        public double Left { get; }
        public double Width { get; }
        public double Height { get; }
        public double Right => Left + Width;
        public double Bottom => Top + Height;

        private Box(double top, double left, double width, double height)
        {
            Top = top;
            Left = left;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Creates the box as given, without checking that the values are positive.
        /// </summary>
        public static Box CreateUnchecked(double top, double left, double width, double height)
        {
            return new Box(top, left, width, height);
        }
    }
}
