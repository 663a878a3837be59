using LibGit2Sharp;

namespace UiPath.Studio.Plugin.Git.Branches.Models
{
    /// <summary>
    /// A conflict of the index: the common ancestor and both sides (each null where that side
    /// deleted the file).
    /// </summary>
    public class ConflictModel
    {
        public IndexEntryModel Ancestor { get; set; }
        public IndexEntryModel Ours { get; set; }
        public IndexEntryModel Theirs { get; set; }

        public static ConflictModel Create(Conflict conflict)
        {
            return new ConflictModel
            {
                Ancestor = IndexEntryModel.Create(conflict.Ancestor),
                Ours = IndexEntryModel.Create(conflict.Ours),
                Theirs = IndexEntryModel.Create(conflict.Theirs),
            };
        }
    }
}
