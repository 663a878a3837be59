using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Shared.Anchor2
{
    /// <summary>
    /// Finds the run-time target regions that its anchors confirm: each anchor's run-time regions
    /// are compared with where the anchor stood relative to the target at design time, by angle
    /// and by distance (each scored 0 to 1; a factor that is disabled scores 1). A target
    /// candidate for which a required anchor has no region is dropped; matches are returned best
    /// first.
    /// </summary>
    internal class Anchor2Service : IAnchor2Service
    {
        public IEnumerable<Anchor2Match> GetMatches(IAnchor2Container container)
        {
            if (container?.Target == null)
            {
                return Enumerable.Empty<Anchor2Match>();
            }

            var scale = container.DesignTimeScaleFactor == 0 ? 1 : container.RuntimeScaleFactor / container.DesignTimeScaleFactor;
            var designTarget = Center(container.Target.DesignTime);
            var anchors = container.Anchors ?? Array.Empty<IAnchorInfo>();
            var matches = new List<Anchor2Match>();

            foreach (var target in container.Target.RuntimeMatches)
            {
                var runtimeTarget = Center(target.Region);
                var anchorMatches = new List<AreaMatch>();
                var complete = true;

                foreach (var anchor in anchors)
                {
                    var designAnchor = Center(anchor.DesignTime);
                    var expected = new PointF((designAnchor.X - designTarget.X) * (float)scale, (designAnchor.Y - designTarget.Y) * (float)scale);
                    var best = anchor.RuntimeMatches
                        .Select(area => Score(area, runtimeTarget, expected, container.Factors))
                        .OrderByDescending(m => m.ContentScore + m.AngleScore + m.DistanceScore)
                        .FirstOrDefault();

                    if (best != null)
                    {
                        anchorMatches.Add(best);
                    }
                    else if (anchor.Type == AnchorType.Required)
                    {
                        complete = false;
                        break;
                    }
                }

                if (complete)
                {
                    matches.Add(new Anchor2Match(target, anchorMatches));
                }
            }

            return matches.OrderByDescending(m => m.TotalScore).ToArray();
        }

        public Anchor2Match GetBestMatch(IAnchor2Container container) => GetMatches(container).FirstOrDefault();

        public Task<IEnumerable<Anchor2Match>> GetMatchesAsync(IAnchor2Container container, CancellationToken token) =>
            Task.Run(() => GetMatches(container), token);

        public Task<Anchor2Match> GetBestMatchAsync(IAnchor2Container container, CancellationToken token) =>
            Task.Run(() => GetBestMatch(container), token);

        private static AreaMatch Score(Area area, PointF runtimeTarget, PointF expected, PositionFactors factors)
        {
            var center = Center(area.Region);
            var actual = new PointF(center.X - runtimeTarget.X, center.Y - runtimeTarget.Y);
            var expectedLength = Length(expected);
            var actualLength = Length(actual);
            var distance = Length(new PointF(actual.X - expected.X, actual.Y - expected.Y));

            var angleScore = 1.0;
            if ((factors & PositionFactors.Angle) != 0 && expectedLength > 0 && actualLength > 0)
            {
                var difference = Math.Abs(Math.Atan2(actual.Y, actual.X) - Math.Atan2(expected.Y, expected.X));
                difference = Math.Min(difference, 2 * Math.PI - difference);
                angleScore = 1 - difference / Math.PI;
            }

            var distanceScore = 1.0;
            if ((factors & PositionFactors.Distance) != 0)
            {
                distanceScore = Math.Max(0, 1 - Math.Abs(actualLength - expectedLength) / Math.Max(expectedLength, 1));
            }

            return new AreaMatch(area, angleScore, distance, distanceScore);
        }

        private static PointF Center(Rectangle rectangle) =>
            new PointF(rectangle.Left + rectangle.Width / 2f, rectangle.Top + rectangle.Height / 2f);

        private static double Length(PointF vector) => Math.Sqrt(vector.X * vector.X + vector.Y * vector.Y);
    }
}
