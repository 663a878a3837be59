/*
 * Bookmark names for break and continue, each equal to its constant name.
 */
namespace UiPath.Shared.Activities.Models;

internal static class IteratorKeys
{
    public const string BreakBookmark = nameof(BreakBookmark);
    public const string ContinueBookmark = nameof(ContinueBookmark);
}
