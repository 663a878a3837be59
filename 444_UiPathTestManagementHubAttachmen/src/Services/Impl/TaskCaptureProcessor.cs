using System.IO.Compression;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.Attachment.Services.Impl;

/// <summary>
/// Unpacks the archive that the capture tool uploads: each file in it becomes a stream of its own,
/// named by the file's name without its folders.
/// </summary>
public class TaskCaptureProcessor : ITaskCaptureProcessor
{
    private readonly ILogger<TaskCaptureProcessor> _logger;

    public TaskCaptureProcessor(ILogger<TaskCaptureProcessor> logger)
    {
        _logger = logger;
    }

    /// <summary>
    /// False, with no streams, for input that is no archive or holds no files.
    /// </summary>
    public bool TryProcess(Stream inputStream, out IList<IZipFileStream> outputStreams)
    {
        outputStreams = new List<IZipFileStream>();
        try
        {
            using var archive = new ZipArchive(inputStream, ZipArchiveMode.Read, leaveOpen: true);
            foreach (var entry in archive.Entries.Where(entry => !string.IsNullOrEmpty(entry.Name)))
            {
                var content = new MemoryStream();
                using (var entryStream = entry.Open())
                {
                    entryStream.CopyTo(content);
                }

                content.Position = 0;
                outputStreams.Add(new ZipFileStream(entry.Name, content));
            }
        }
        catch (InvalidDataException ex)
        {
            _logger.LogWarning(ex, "The TaskCapture upload is not a readable archive.");
            outputStreams.Clear();
        }

        return outputStreams.Count > 0;
    }

    private sealed class ZipFileStream : IZipFileStream
    {
        public ZipFileStream(string fileName, Stream content)
        {
            FileName = fileName;
            Content = content;
        }

        public string FileName { get; }

        public Stream Content { get; }
    }
}
