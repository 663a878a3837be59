/*
 * A target's design-time rectangle and its runtime matches. Matches can be added one at a time or
 * in bulk, replaced with SetMatches, or cleared.
 */
using System.Collections.Generic;
using System.Drawing;

namespace UiPath.Shared.Anchor2
{
    internal interface ITargetInfo
    {
        Rectangle DesignTime { get; }
        IReadOnlyCollection<Area> RuntimeMatches { get; }

        void AddMatch(Area rectangle);
        void AddMatches(IEnumerable<Area> rectangles);
        void SetMatches(IEnumerable<Area> rectangles);
        void ClearMatches();
    }
}
