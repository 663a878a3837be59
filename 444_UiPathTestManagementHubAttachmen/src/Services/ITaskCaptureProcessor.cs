/*
 * Unpacks TaskCapture's compressed response into named file streams, returning a bool with the
 * streams as an out list.
 */
namespace UiPath.TestManagementHub.Attachment.Services;

public interface ITaskCaptureProcessor
{
    /// <summary>
    /// Extracts from the TaskCapture's gzip response the resources
    /// </summary>
    /// <param name="inputStream">Compressed gzip stream</param>
    bool TryProcess(Stream inputStream, out IList<IZipFileStream> outputStreams);
}
