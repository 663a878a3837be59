/*
 * Holds two bookmark names, and nameof makes each value equal its member name.
 */
namespace UiPath.Shared.Activities.Models
{
    internal static class IteratorKeys
    {
        public const string BreakBookmark = nameof(BreakBookmark);
        public const string ContinueBookmark = nameof(ContinueBookmark);
    }
}
