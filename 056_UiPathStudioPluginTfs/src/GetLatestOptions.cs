/*
 * Options for a get-latest operation; overwrite warnings are on unless a caller turns them off.
 */
namespace UiPath.Studio.Plugin.Tfs
{
    internal class GetLatestOptions
    {
        public bool IgnorePendingDeleteOperations { get; set; }
        public bool WarnAboutOverwrites { get; set; } = true;
    }
}
