using Newtonsoft.Json;

namespace UiPath.DocumentProcessing.Contracts
{
    /// <summary>
    /// An axis-aligned area on a page: top-left corner and size, in the page's own units.
    /// </summary>
    public sealed class Box
    {
        /// <summary>
        /// The one box that stands for "no area"; callers compare against it by reference.
        /// </summary>
        public static readonly Box None = new Box(0, 0, 0, 0);

        public double Top { get; }
        public double Left { get; }
        public double Width { get; }
        public double Height { get; }
        public double Right => Left + Width;
        public double Bottom => Top + Height;
        public double Area => Width * Height;
        public double HorizontalCenter => Left + Width / 2;
        public double VerticalCenter => Top + Height / 2;

        /// <summary>
        /// A box with no area (zero or negative width or height).
        /// </summary>
        public bool IsEmpty => Width <= 0 || Height <= 0;

        [JsonConstructor]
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
        /// <summary>
        /// A box whose width and height are checked not to be negative.
        /// </summary>
        public static Box CreateChecked(double top, double left, double width, double height)
        {
            if (width < 0 || height < 0)
            {
                throw new System.ArgumentException($"A box cannot have a negative size ({width} x {height}).");
            }

            return new Box(top, left, width, height);
        }

        public static Box CreateUnchecked(double top, double left, double width, double height)
        {
            return new Box(top, left, width, height);
        }

        /// <summary>
        /// Creates the box as given, keeping fractions (scaled boxes must not snap to whole units).
        /// </summary>
        /// <summary>
        /// A box of the given size at the origin, such as a whole page.
        /// </summary>
        public static Box CreateSize(double width, double height)
        {
            return new Box(0, 0, width, height);
        }

        public static Box CreateUncheckedWithNoRounding(double top, double left, double width, double height)
        {
            return new Box(top, left, width, height);
        }
    }
}
