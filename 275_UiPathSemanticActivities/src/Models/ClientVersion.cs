/*
 * Holds a version string with its download location and message.
 */
namespace UiPath.Semantic.Activities.Models
{
    internal class ClientVersion
    {
        public string Version { get; set; }

        public string DownloadUrl { get; set; }

        public string Message { get; set; }
    }
}
