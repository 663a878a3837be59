using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Branches.Models
{
    /// <summary>
    /// What the plug-in keeps of an index entry (one side of a conflict) once the repository is
    /// closed: its path and the blob it points to.
    /// </summary>
    public class IndexEntryModel
    {
        public string Path { get; set; }
        public ObjectId Id { get; set; }

        public static IndexEntryModel Create(IndexEntry entry)
        {
            return entry == null ? null : new IndexEntryModel { Path = entry.Path, Id = entry.Id };
        }
    }
}
