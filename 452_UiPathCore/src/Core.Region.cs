using System.Drawing;

namespace UiPath.Core
{
    /// <summary>
    /// Area where the selector should scrape
    /// </summary>
    public class Region
    {
        /// <summary>
        /// The rectangular selection of the screen. If this property is null, the default region defined in the UI
        /// Framework is used.
        /// </summary>
        public Rectangle? Rectangle { get; set; }

        /// <summary>
        /// Bridges the public Rectangle and the UI framework region; a null Rectangle maps to a
        /// null UiRegion both ways.
        /// </summary>
        internal UiRegion uiRegion
        {
            get
            {
                if (this.Rectangle == null)
                {
                    return null;
                }

                IUiRegion newRegion = UiFactory.Instance.NewUiRegion();
                // FromCoordinates takes left, right, top, bottom in that order, not x, y, width,
                // height.
                return newRegion.FromCoordinates(this.Rectangle.Value.Left, this.Rectangle.Value.Right, this.Rectangle.Value.Top, this.Rectangle.Value.Bottom);
            }

            set
            {
                if (value == null)
                {
                    this.Rectangle = null;
                }
                else
                {
                    // Here the framework region is read as left, top, width and height, the layout
                    // the Rectangle constructor expects.
                    this.Rectangle = new Rectangle(value.left, value.top, value.width, value.height);
                }
            }
        }

        /// <summary>
        /// Creates a new, empty region
        /// </summary>
        public Region()
        {
        }

        /// <summary>
        /// Creates a new region defined by a rectangle
        /// </summary>
        public Region(Rectangle rect)
        {
            Rectangle = rect;
        }

        /// <summary>
        /// If either side has no rectangle, the result is a new empty region (null Rectangle), not
        /// null.
        /// </summary>
        public Region Intersect(Region nodePosition)
        {
            if (this.Rectangle == null || nodePosition.Rectangle == null)
            {
                // This would indicate empty region
                return new Region();
            }

            Rectangle innerRectangle = this.Rectangle.Value;
            // Rectangle is a struct, so Intersect changes only the local copy; this region is left
            // unchanged. Disjoint inputs give Rectangle.Empty.
            innerRectangle.Intersect(nodePosition.Rectangle.Value);
            return new Region { Rectangle = innerRectangle };
        }

        /// <summary>
        /// Requires a non-null Rectangle; with none, reading Value throws
        /// InvalidOperationException.
        /// </summary>
        public Region Offset(Point p)
        {
            Rectangle innerRectangle = this.Rectangle.Value;
            // Offsets the copy only. For example, (10,20,5,5) offset by (3,4) becomes (13,24,5,5).
            innerRectangle.Offset(p);
            return new Region { Rectangle = innerRectangle };
        }

        /// <summary>
        /// Verifies if the region is empty
        /// </summary>
        /// <returns>True if region is empty, false otherwise</returns>
        public bool IsEmpty()
        {
            if (this.Rectangle == null)
            {
                return true;
            }

            // A rectangle with zero width or height also counts as empty, even when its position
            // is not zero.
            return this.Rectangle.Value.IsEmpty;
        }
    }
}
