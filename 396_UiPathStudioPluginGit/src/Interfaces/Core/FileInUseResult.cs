/*
 * Carries a single file path, the one reported as in use.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.Core
{
    public class FileInUseResult
    {
        public string FileInUse { get; set; }
    }
}
