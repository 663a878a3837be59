/*
 * Names for the bookmarks that an iterator uses to break and continue.
 */
namespace UiPath.Shared.Activities.Models
{
    internal static class IteratorKeys
    {
        public const string BreakBookmark = "BreakBookmark";
        public const string ContinueBookmark = "ContinueBookmark";
    }
}
