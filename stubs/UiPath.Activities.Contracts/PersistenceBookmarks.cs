// Stand-in for the activities contracts: the robot's registry of persistence bookmarks, through
// which a suspended workflow tells the host which trigger resumes it.
namespace UiPath.Activities.Contracts.Persistence
{
    public interface IPersistenceBookmarks
    {
        void RegisterBookmark(PersistenceBookmark bookmark);
    }

    /// <summary>A workflow bookmark by name, with the trigger (a data transfer object) that resumes it.</summary>
    public class PersistenceBookmark
    {
        public PersistenceBookmark(string bookmarkName, object resumeTrigger)
        {
            BookmarkName = bookmarkName;
            ResumeTrigger = resumeTrigger;
        }

        public string BookmarkName { get; }

        public object ResumeTrigger { get; }
    }
}
