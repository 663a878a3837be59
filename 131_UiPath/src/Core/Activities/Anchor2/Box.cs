using System.Drawing;

namespace UiPath.Core.Activities.Anchor2
{
    /// <summary>
    /// A scored bounding box.
    /// </summary>
    public class Box
    {
        public Box(Rectangle rectangle, double score)
        {
            Rectangle = rectangle;
            Score = score;
        }

        public Rectangle Rectangle { get; }

        public double Score { get; }
    }
}
