/*
 * Holds a pairing of a server path with a local path.
 */
namespace UiPath.Studio.Plugin.Tfs.Services.UI
{
    public class TfsMapInfo
    {
        public string ServerPath { get; set; }
        public string LocalPath { get; set; }
    }
}
