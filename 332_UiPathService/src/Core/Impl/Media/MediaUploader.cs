namespace UiPath.Service.Core.Impl.Media
{
    /// <summary>
    /// Uploads the media that jobs record (screenshots) over the server connection; jobs are handed it
    /// when they start.
    /// </summary>
    public class MediaUploader
    {
        public MediaUploader(UiPath.Service.Impl.ScreenshotUploader screenshotUploader) => ScreenshotUploader = screenshotUploader;

        public UiPath.Service.Impl.ScreenshotUploader ScreenshotUploader { get; }

        /// <summary>
        /// Jobs await their uploads as they end, so nothing waits here to be sent.
        /// </summary>
        public Task Flush(bool logsSkipped) => Task.CompletedTask;
    }
}
