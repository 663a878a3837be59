/*
 * Scores for one element covering angle, distance and content, plus the raw distance and the
 * element's region.
 */
using System.Drawing;

namespace UiPath.Shared.Anchor2
{
    internal interface IElementScores
    {
        double AngleScore { get; }
        double Distance { get; }
        double DistanceScore { get; }
        double ContentScore { get; }
        Rectangle Region { get; }
    }
}
