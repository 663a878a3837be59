/*
 * Result of a placement: the callout rectangle, the side its anchor points from, and the anchor
 * point handed to the control, plus a ToString used in trace output.
 */
using System.Drawing;

namespace UiPath.Callout.CallOutWindow
{
    public class CalloutPosition
    {
        public CalloutDirection Direction { get; set; }
        public Rectangle CalloutRectangle { get; set; }
        public Point AnchorPoint { get; set; }

        public override string ToString()
        {
            return $"Direction: {Direction}, Rectangle: {CalloutRectangle}, AnchorPoint: {AnchorPoint}";
        }
    }
}
