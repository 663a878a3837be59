using System.Collections.Generic;
using System.Drawing;

namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// The design-time region of the target (or of an anchor) and the regions found for it at run
    /// time.
    /// </summary>
    internal class TargetInfo : ITargetInfo
    {
        private readonly List<Area> _runtimeMatches = new List<Area>();

        public TargetInfo(Rectangle designTime)
        {
            DesignTime = designTime;
        }

        public Rectangle DesignTime { get; }

        public IReadOnlyCollection<Area> RuntimeMatches => _runtimeMatches;

        public void AddMatch(Area rectangle) => _runtimeMatches.Add(rectangle);

        public void AddMatches(IEnumerable<Area> rectangles) => _runtimeMatches.AddRange(rectangles);

        public void SetMatches(IEnumerable<Area> rectangles)
        {
            _runtimeMatches.Clear();
            _runtimeMatches.AddRange(rectangles);
        }

        public void ClearMatches() => _runtimeMatches.Clear();
    }

    internal class AnchorInfo : TargetInfo, IAnchorInfo
    {
        public AnchorInfo(Rectangle designTime, AnchorType type)
            : base(designTime)
        {
            Type = type;
        }

        public AnchorType Type { get; }
    }
}
