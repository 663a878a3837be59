/*
 * Reads files from an Orchestrator storage bucket on demand. Download and DownloadString first ask
 * the caller's predicate whether the file is needed, and if not they return without any request.
 * Otherwise both go through DownloadStream, which resolves a read URI for the path, downloads the
 * file into memory and hands back a rewound stream. The public method disposes that stream after
 * parsing it as T or reading it as text.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentUnderstanding.Persistence;
using UiPath.DocumentUnderstanding.Persistence.Models;
using UiPath.TorvaVio.Utils;
using UiPath.IntelligentOCR.Activities.Properties;

namespace UiPath.IntelligentOCR.Activities.Actions.Utils
{
    internal static class OrchestratorClientExtensions
    {
        /// <exception cref="FileNotFoundException"><paramref name="path"/> was not found.</exception>
        internal static async Task<T> Download<T>(this IOrchestratorClient orchestratorClient,
                                                  Func<bool> isDownloadNeeded,
                                                  string path,
                                                  long bucketId,
                                                  string argumentName,
                                                  T defaultValue = default)
        {
            if (!isDownloadNeeded.Invoke())
            {
                // Skipping returns defaultValue, which is default(T) unless the caller passes one;
                // for example, null for reference types or 0 for int.
                return defaultValue;
            }

            using var stream = await DownloadStream(orchestratorClient, path, bucketId, argumentName);
            return SerializationUtils.Deserialize<T>(stream);
        }

        internal static async Task<string> DownloadString(this IOrchestratorClient orchestratorClient,
                                                          Func<bool> isDownloadNeeded,
                                                          string path,
                                                          long bucketId,
                                                          string argumentName)
        {
            if (!isDownloadNeeded.Invoke())
            {
                // Null here means the download was skipped, as distinct from an empty file, which
                // reads as "".
                return null;
            }

            using Stream stream = await DownloadStream(orchestratorClient, path, bucketId, argumentName);
            using var reader = new StreamReader(stream);
            return await reader.ReadToEndAsync();
        }

        private static async Task<Stream> DownloadStream(this IOrchestratorClient orchestratorClient,
                                                           string path,
                                                           long bucketId,
                                                           string argumentName)
        {
            // CancellationToken.None means the caller cannot cancel this lookup.
            var blobFileAccess = await orchestratorClient.GetReadUriByKeyAsync(bucketId, path, default, CancellationToken.None);
            // A missing read URI is raised as FileNotFoundException. Its message names the path,
            // the bucket and the argument, so the failure can be traced to the input it was meant
            // to fill.
            if (blobFileAccess == null)
            {
                string message = string.Format(UiPath_IntelligentOCR_Activities.MissingBlobPathException, path, bucketId, argumentName);
                Trace.TraceError(message);
                throw new FileNotFoundException(message, path);
            }

            CompressedBlobFileAccess compressedBlobFileAccess = new CompressedBlobFileAccess(blobFileAccess);
            var ms = new MemoryStream();
            await compressedBlobFileAccess.Download(bucketId, path, ms);
            // Rewinding is needed because writing leaves the position at the end, and readers
            // would otherwise see an empty stream.
            ms.Seek(0, SeekOrigin.Begin);

            return ms;
        }
    }
}
