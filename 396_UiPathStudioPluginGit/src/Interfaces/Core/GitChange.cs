/*
 * Plain IChange implementation for one changed item: its local path, its original path (used for
 * renames), its status and a description.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
    using SourceControl.Contracts.Interfaces;

    public class GitChange : IChange
    {
        public string Description { get; set; }

        public string LocalItemPath { get; set; }

        public string OriginalItemPath { get; set; }

        public Status Status { get; set; }
    }
}
