/*
 * Resolves a target UI element and returns the element at a point relative to it. The point is
 * described by a position inside the element plus X/Y offsets. The result goes both to the base
 * result and to RelativeElement.
 */
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class FindRelative : TargetAsyncActivity<UiElement>
    {
        /// <summary>
        /// Gets or sets the CursorPosition object that will determine the position on screen of the relative UiElement 
        /// </summary>
        [Category("Input")]
        public CursorPosition CursorPosition { get; set; }

        /// <summary>
        /// Gets or sets the new relative UiElement object
        /// </summary>
        [Category("Output")]
        public OutArgument<UiElement> RelativeElement { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            // Base metadata comes first, then CursorPosition registers its own offset arguments.
            base.CacheMetadata(metadata);
            if (CursorPosition != null)
            {
                CursorPosition.CacheMetadata(metadata);
            }
        }

        public FindRelative()
        {
            CursorPosition = new CursorPosition();
        }

        protected override Task<UiElement> ExecuteAsyncWithResult(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // With no CursorPosition, the point is the element's center with no offset.
            int offsetX = 0;
            int offsetY = 0;
            var position = Position.Center;
            if (CursorPosition != null)
            {
                // A missing offset argument reads as 0. Values are read here, before the task
                // starts, so the continuation needs no context.
                offsetX = CursorPosition.OffsetX == null ? 0 : CursorPosition.OffsetX.Get(context);
                offsetY = CursorPosition.OffsetY == null ? 0 : CursorPosition.OffsetY.Get(context);
                position = CursorPosition.Position;
            }
            return this.Target.GetElementAsync(context, cancellationToken)
                       .Then(element => element.FromRelativePoint(offsetX, offsetY, position));
        }

        /// <summary>
        /// Copies the computed element into RelativeElement in addition to the base result.
        /// </summary>
        protected override void OutputResult(AsyncCodeActivityContext context, UiElement result)
        {
            RelativeElement.Set(context, result);
        }
    }
}
