/*
 * Changes the clipping region of an element taken from Element, or otherwise from the context item
 * (a Browser's element or a UiElement). Direction.All replaces the region outright. Other
 * directions grow one side of the current region, or the element's position, by the matching edge
 * of a size rectangle. Translate grows all four sides. When no usable size is given,
 * ExpandClippingRegion is used instead.
 */
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class SetClippingRegion : TaskAsyncCodeActivity
    {
        /// <summary>
        /// Input a Direction value
        /// </summary>
        [Category("Input")]
        public Direction Direction { get; set; }

        /// <summary>
        /// Input a Region value
        /// </summary>
        [Category("Input")]
        public Region Size { get; set; }

        /// <summary>
        /// The new relative UiElement object
        /// </summary>
        [Category("Input")]
        public InArgument<Region> Region { get; set; }

        /// <summary>
        /// Input the UiElement that will be expanded/translated/reduced
        /// </summary>
        [Category("Input")]
        public InArgument<UiElement> Element { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            // Translate needs either Size or Region to supply the amounts for its four edges.
            if (Direction == Direction.Translate && Size == null && Region == null)
            {
                metadata.AddValidationError("Size property must be set if Direction is Translate");
            }

            base.CacheMetadata(metadata);
        }

        protected override Task ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var useElement = Element.Get(context);
            var contextItem = context.GetContextItem();

            // Checked before the task starts, so a missing element fails at once.
            if (useElement == null && contextItem == null)
            {
                throw new ElementNotSetException();
            }

            // The Size property takes precedence over the Region argument.
            var size = this.Size ?? Region.Get(context);

            return Task.Factory.StartNew(() =>
            {
                UiElement element = null;
                if (useElement != null)
                {
                    element = useElement;
                }
                else if (contextItem is Browser)
                {
                    element = (contextItem as Browser).Element;
                }
                else
                {
                    element = contextItem as UiElement;
                }

                if (Direction == Direction.All)
                {
                    // An empty region clears the clipping. A null size also leaves ClippingRegion
                    // null through the else branch.
                    if (size != null && size.IsEmpty())
                    {
                        element.ClippingRegion = null;
                    }
                    else
                    {
                        element.ClippingRegion = size;
                    }
                    return;
                }

                // Without a rectangle, the element's own ExpandClippingRegion handles the
                // direction.
                if (size == null || !size.Rectangle.HasValue)
                {
                    element.ExpandClippingRegion(Direction);
                    return;
                }

                Rectangle sizeRect = size.Rectangle.Value;
                // Growth starts from the current clipping region, or from the element's position
                // when none is set.
                Rectangle actualRect = (element.ClippingRegion ?? element.GetPosition()).Rectangle.Value;

                // rect stays empty when the chosen edge value is 0, which sends control to
                // ExpandClippingRegion below.
                Rectangle rect = new Rectangle();
                switch (Direction)
                {
                    case Direction.Left:
                        if (sizeRect.Left != 0)
                        {
                            // Only the left edge moves. Actual (100, 50)-(300, 150) with
                            // sizeRect.Left 20 gives (80, 50)-(300, 150).
                            rect = Rectangle.FromLTRB(actualRect.Left - sizeRect.Left, actualRect.Top, actualRect.Right, actualRect.Bottom);
                        }
                        break;

                    case Direction.Up:
                        if (sizeRect.Top != 0)
                        {
                            rect = Rectangle.FromLTRB(actualRect.Left, actualRect.Top - sizeRect.Top, actualRect.Right, actualRect.Bottom);
                        }
                        break;

                    case Direction.Right:
                        if (sizeRect.Right != 0)
                        {
                            // sizeRect.Right is X + Width, so a size with X 0 and Width 30 moves
                            // the right edge out by 30.
                            rect = Rectangle.FromLTRB(actualRect.Left, actualRect.Top, actualRect.Right + sizeRect.Right, actualRect.Bottom);
                        }
                        break;

                    case Direction.Down:
                        if (sizeRect.Bottom != 0)
                        {
                            rect = Rectangle.FromLTRB(actualRect.Left, actualRect.Top, actualRect.Right, actualRect.Bottom + sizeRect.Bottom);
                        }
                        break;

                    case Direction.Translate:
                        // Each edge moves outward by its own amount, so the region can grow
                        // unevenly.
                        rect = Rectangle.FromLTRB(actualRect.Left - sizeRect.Left, actualRect.Top - sizeRect.Top, actualRect.Right + sizeRect.Right, actualRect.Bottom + sizeRect.Bottom);
                        break;
                }

                // Rectangle.IsEmpty is true only when X, Y, Width and Height are all zero.
                if (!rect.IsEmpty)
                {
                    element.ClippingRegion = new Region { Rectangle = rect };
                }
                else
                {
                    element.ExpandClippingRegion(Direction);
                }
            });
        }
    }
}
