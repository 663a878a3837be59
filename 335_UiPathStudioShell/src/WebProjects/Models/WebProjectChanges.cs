/*
 * Records local and remote dirtiness separately; IsDirty is true when either one is set.
 */
namespace UiPath.Studio.Shell.WebProjects.Models
{
    internal class WebProjectChanges
    {
        public bool IsLocalDirty { get; set; } = false;
        public bool IsRemoteDirty { get; set; } = false;
        public bool IsDirty => IsLocalDirty || IsRemoteDirty;
    }
}
