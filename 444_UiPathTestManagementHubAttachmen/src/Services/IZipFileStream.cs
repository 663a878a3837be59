/*
 * A single extracted archive entry: its file name and content stream.
 */
namespace UiPath.TestManagementHub.Attachment.Services;

public interface IZipFileStream
{
    public string FileName { get; }

    public Stream Content { get; }
}
