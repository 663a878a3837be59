/*
 * Checks whether two scores are similar relative to a design-time value, and whether an integer
 * value is less than a score.
 */
namespace UiPath.Shared.Anchor2
{
    internal interface IScoreSimilarity
    {
        bool IsSimilar(double designTimeValue, double score1, double score2);
        bool IsLess(int value, double score);
    }
}
