/*
 * Three-way comparison outcome: better, inferior or equivalent.
 */
namespace UiPath.Shared.Anchor2
{
    internal enum ComparisonResult
    {
        Better,
        Inferior,
        Equivalent
    }
}
