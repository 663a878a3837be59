/*
 * Flags for local and remote changes; IsDirty is true when either flag is set.
 */
namespace UiPath.Studio.WebProjects.Models
{
    public class WebProjectChanges
    {
        public bool IsLocalDirty { set; get; }
        public bool IsRemoteDirty { set; get; }
        public bool IsDirty => IsLocalDirty || IsRemoteDirty;
    }
}
