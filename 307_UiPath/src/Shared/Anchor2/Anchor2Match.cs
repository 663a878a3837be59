using System.Collections.Generic;
using System.Linq;

namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// A run-time target region with the anchor regions that confirm it, one per found anchor.
    /// </summary>
    internal class Anchor2Match
    {
        public Anchor2Match(Area target, IEnumerable<AreaMatch> anchors)
        {
            Target = target;
            Anchors = anchors.ToArray();
        }

        public Area Target { get; }

        public IReadOnlyList<AreaMatch> Anchors { get; }

        /// <summary>
        /// The anchors' content scores added up.
        /// </summary>
        public double ContentTotalScore => Anchors.Sum(a => a.ContentScore);

        /// <summary>
        /// The anchors' angle and distance scores added up (at most 2 per anchor).
        /// </summary>
        public double PositionalScore => Anchors.Sum(a => a.AngleScore + a.DistanceScore);

        /// <summary>
        /// The target's content score plus everything its anchors scored; matches are ranked by it.
        /// </summary>
        public double TotalScore => Target.ContentScore + ContentTotalScore + PositionalScore;
    }
}
