/*
 * Keys under which break and continue bookmarks are stored in execution properties.
 */
namespace UiPath.Shared.Activities.Models {
    internal class IteratorKeys {
        public const string BreakBookmark = "BreakBookmark";
        public const string ContinueBookmark = "ContinueBookmark";
    }
}
