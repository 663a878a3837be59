using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Finds an element by its anchor: of the candidates under the base element that the selector
    /// (or the image) names, the one nearest to the anchor on the side that the anchor position
    /// gives; null when there is none.
    /// </summary>
    internal static class AnchorElement
    {
        /// <summary>
        /// The filter that an anchor action's selector becomes: its last tag (the element's own), relative and without its
        /// index, so that every candidate of that kind under the base element matches; the selector itself when it has no tag.
        /// </summary>
        internal static Selector MakeAnchorFilter(Selector selector)
        {
            var count = selector.GetTagCount();
            if (count == 0)
            {
                return selector;
            }
            var tag = selector.GetTag(count - 1).Copy().SetIsTopLevel(false);
            tag.RemoveAttribute("idx");
            return new Selector().AddTag(tag);
        }

        internal static UiElement FindByAnchor(UiElement baseElement, UiElement anchor, Selector filter, AnchorPosition position)
        {
            var candidates = baseElement.FindAll(FindScope.FIND_DESCENDANTS, filter);
            var nearest = Nearest(anchor.GetAbsolutePosition(true), candidates.Select(c => c.GetAbsolutePosition(true)).ToList(), position);
            return nearest < 0 ? null : candidates[nearest];
        }

        internal static UiElement FindByAnchor(UiElement baseElement, UiElement anchor, Image imgFilter, double accuracy, AnchorPosition position)
        {
            var basePosition = baseElement.GetAbsolutePosition(true);
            List<Region> matches;
            using (var capture = new Image(basePosition))
            {
                matches = capture.FindAll(imgFilter, accuracy).Select(m => m.Offset(basePosition.Location)).ToList();
            }
            var nearest = Nearest(anchor.GetAbsolutePosition(true), matches.Select(m => m.Rectangle.Value).ToList(), position);
            return nearest < 0 ? null : new UiElement(SelectorStrategy.DEFAULT)
            {
                uiNode = UiFactory.Instance.NewUiNode().FromScreenRegion(matches[nearest].uiRegion)
            };
        }

        /// <summary>
        /// The index of the candidate whose center is nearest to the anchor's center, among those
        /// that lie beyond the anchor in the position's direction (the anchor is on the candidate's
        /// left, top, right or bottom; Auto takes any side); the anchor's own rectangle is no
        /// candidate. -1 when none is left.
        /// </summary>
        internal static int Nearest(Rectangle anchor, IList<Rectangle> candidates, AnchorPosition position)
        {
            var a = Center(anchor);
            var best = -1;
            double bestDistance = double.MaxValue;
            for (int i = 0; i < candidates.Count; i++)
            {
                var c = Center(candidates[i]);
                bool onSide =
                    position == AnchorPosition.Left ? c.X > a.X :
                    position == AnchorPosition.Right ? c.X < a.X :
                    position == AnchorPosition.Top ? c.Y > a.Y :
                    position == AnchorPosition.Bottom ? c.Y < a.Y : true;
                if (!onSide || candidates[i] == anchor)
                    continue;
                double distance = (c.X - a.X) * (double)(c.X - a.X) + (c.Y - a.Y) * (double)(c.Y - a.Y);
                if (distance < bestDistance)
                {
                    best = i;
                    bestDistance = distance;
                }
            }
            return best;
        }

        private static Point Center(Rectangle r) => new Point(r.Left + r.Width / 2, r.Top + r.Height / 2);
    }
}
