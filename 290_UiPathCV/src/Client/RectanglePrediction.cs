/*
 * Holds one detection in raw form: a rectangle, a score, and int codes for class, confidence and
 * flag. ApplyNms thins out duplicate boxes before they are turned into client types.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using UiPath.CV.Extensions;

namespace UiPath.CV.Client
{
    public class RectanglePrediction
    {
        public Rectangle Rect { get; set; }

        public float Score { get; set; }

        public int ConfidenceType { get; set; }

        public int ClassIndex { get; set; }

        public int Flag { get; set; }

        /// <summary>
        /// Walks the boxes in input order, not score order, keeps each box not yet suppressed, and
        /// suppresses later boxes of the same class whose intersection over union with it reaches
        /// the threshold. Suppressed boxes never suppress others. Two 10x10 boxes offset by 5 share
        /// 50 of 150 units, about 0.33, so both are kept at 0.5.
        /// </summary>
        public static List<RectanglePrediction> ApplyNms(List<RectanglePrediction> predictions, float threshold = 0.5f)
        {
            var ret = new List<RectanglePrediction>();

            var intersectionOverMaxArea = new System.Func<Rectangle, Rectangle, double>((rectA, rectB) =>
            {
                double areaIntersection = Rectangle.Intersect(rectA, rectB).Area();
                return areaIntersection / (rectA.Area() + rectB.Area() - areaIntersection);
            });

            var visited = new bool[predictions.Count];
            for (var i = 0; i < predictions.Count; ++i)
            {
                if (!visited[i])
                {
                    ret.Add(predictions[i]);  // Keep track of this rectangle
                    for (var j = i + 1; j < predictions.Count; ++j)
                    {
                        // If same category -- compute intersection / union
                        if (predictions[i].ClassIndex == predictions[j].ClassIndex &&
                            intersectionOverMaxArea(predictions[i].Rect, predictions[j].Rect) >= threshold)
                        {
                            visited[j] = true;
                        }
                    }
                }
            }

            return ret;
        }
    }
}
