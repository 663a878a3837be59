/*
 * Zips a folder of screenshots in memory and uploads it to Orchestrator for a job, then deletes
 * the folder. A semaphore lets one upload run at a time, and the folder is deleted whether the
 * upload succeeds, fails or finds nothing to send. GetScreenshotFiles walks files newest first,
 * skips any file whose size equals that of the previously taken one, and stops once the running
 * total passes 50 MB.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Service.Core;
using UiPath.Service.Orchestrator.Interfaces;
using UiPath.Service.Utils;
using UiPath.Shared;

namespace UiPath.Service.Impl;

public class ScreenshotUploader
{
    private const long _captureFileSizeLimit = 50 * 1000 * 1000; // 50Mb

    private readonly IOrchestratorState _orchestratorState;
    /// <summary>
    /// One permit means concurrent calls wait their turn instead of building several archives at
    /// once.
    /// </summary>
    private readonly SemaphoreSlim _throttle = new(1, 1);

    public ScreenshotUploader(IOrchestratorState orchestratorState)
    {
        _orchestratorState = orchestratorState;
    }

    public async Task UploadFolder(string folder, Guid jobId, IRobot robot, CancellationToken ct = default)
    {
        await _throttle.WaitAsync(ct);
        try
        {
            // When disconnected the thrown exception is caught and traced below, so the folder is
            // still deleted and nothing is uploaded.
            if (!_orchestratorState.IsConnected())
            {
                throw new InvalidOperationException();
            }

            var photos = GetScreenshotFiles(folder, out long totalSize);

            if (!photos.Any())
            {
                Trace.TraceInformation("ScreenshotUploader: No photos to upload");
                return;
            }

            // Initial capacity is the file total plus 5000 bytes for zip headers; the stream still
            // grows if that is short.
            using var memoryStream = new MemoryStream((int)totalSize + 5000);

            await Task.Run(() =>
            {
                // The archive is opened with leaveOpen true so disposing it writes the central
                // directory without closing the stream, which is rewound for the upload.
                using (var zipArchive = new ZipArchive(memoryStream, ZipArchiveMode.Create, true))
                {
                    foreach (var photo in photos)
                    {
                        // Entries are stored without compression since screenshot images gain
                        // little from it.
                        zipArchive.CreateEntryFromFile(photo, Path.GetFileName(photo), CompressionLevel.NoCompression);
                    }
                }

                memoryStream.Seek(0, SeekOrigin.Begin);
            }, ct);

            await _orchestratorState.Client.UploadScreenshotsAsync(memoryStream, robot.Identifier(), jobId, ct);
        }
        catch (Exception _)
        {
            _.Trace("ScreenshotUploader");
        }
        finally
        {
            FileUtils.DeleteDirectoryTree(folder);
            _throttle.Release();
        }
    }

    private static IEnumerable<string> GetScreenshotFiles(string folder, out long totalSize)
    {
        var photos = new List<string>();
        var files = new DirectoryInfo(folder).GetFiles();

        int count = 0, duplicates = 0;

        long lastSize = 0;
        totalSize = 0;
        foreach (var file in files.OrderByDescending(_ => _.CreationTimeUtc))
        {
            // Only the size of the previous kept file is compared, so same-sized images are
            // skipped as duplicates only when adjacent in creation order.
            if (file.Length == lastSize)
            {
                duplicates++;
                continue;
            }

            count++;

            totalSize += file.Length;
            lastSize = file.Length;

            // The file that pushes the total over the limit is counted but not added, and all
            // older files are dropped; the reported total includes that file.
            if (totalSize > _captureFileSizeLimit)
            {
                Trace.TraceError($"ScreenshotUploader: Drop {files.Length - count - duplicates} out of {files.Length} due to size");
                break;
            }

            photos.Add(file.FullName);
        }

        Trace.TraceInformation($"ScreenshotUploader: {count} photos, skipped {duplicates}, {totalSize / 1000 / 1000} MB total size");

        return photos;
    }
}
