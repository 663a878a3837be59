/*
 * Wraps another blob access and stores each blob as a single-entry zip archive at the path given
 * by RenameToZip. Uploads name the entry after the blob's file name. Downloads read the first
 * entry back into a caller's stream or into a local file. The whole archive is buffered in memory
 * both ways. Object and string uploads are turned into UTF-8 bytes and then go through the stream
 * upload.
 */
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using UiPath.TorvaVio.Utils.FileSystem;
using UiPath.TorvaVio.Utils;

namespace UiPath.DocumentUnderstanding.Persistence.Models
{
    internal class CompressedBlobFileAccess : IBlobFileAccess
    {
        private readonly IBlobFileAccess _blobFileAccess;
        
        public CompressedBlobFileAccess(IBlobFileAccess blobFileAccess)
        {
            _blobFileAccess = blobFileAccess;
        }

        public async Task Upload(long bucketId, string blobPath, Stream content)
        {
            using (var archiveMemoryStream = new MemoryStream())
            {
                // leaveOpen keeps the memory stream usable after the archive is disposed;
                // disposing the archive is what finishes writing it, so that must happen before
                // the upload.
                using (var zipArchive = new ZipArchive(archiveMemoryStream, ZipArchiveMode.Create, leaveOpen: true))
                {
                    var zipEntry = zipArchive.CreateEntry(Path.GetFileName(blobPath), CompressionLevel.Optimal);
                    using (var entryStream = zipEntry.Open())
                    {
                        await content.CopyToAsync(entryStream);
                    }
                }

                // Writing left the position at the end, so it is rewound and the inner upload can
                // read the archive from its first byte.
                archiveMemoryStream.Seek(0, SeekOrigin.Begin);
                await _blobFileAccess.Upload(bucketId, blobPath.RenameToZip(), archiveMemoryStream);
            }
        }

        /// <summary>
        /// The object becomes a string through SerializeToString, then follows the string overload.
        /// </summary>
        public async Task Upload(long bucketId, string blobPath, object obj)
        {
            await Upload(bucketId, blobPath, obj.SerializeToString());
        }

        public async Task Upload(long bucketId, string blobPath, string inputStr)
        {
            var bytes = Encoding.UTF8.GetBytes(inputStr);
            using (var contentStream = new MemoryStream(bytes))
            {
                await Upload(bucketId, blobPath, contentStream);
            }
        }

        public async Task Download(long bucketId, string blobPath, Stream content)
        {
            using (var compressedStream = new MemoryStream())
            {
                await _blobFileAccess.Download(bucketId, blobPath.RenameToZip(), compressedStream);
                // The inner download leaves the position at the end, so it is rewound before the
                // archive is parsed.
                compressedStream.Seek(0, SeekOrigin.Begin);
                using (var decompressionStream = new ZipArchive(compressedStream, ZipArchiveMode.Read))
                {
                    // Only the first entry is read; an archive with no entries makes First throw
                    // InvalidOperationException.
                    using (var entryStream = decompressionStream.Entries.First().Open())
                    {
                        await entryStream.CopyToAsync(content);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the path of the extracted file, and FileMode.Create overwrites any file already
        /// there.
        /// </summary>
        public async Task<string> DownloadAndUnpack(long bucketId, string blobPath, string localFolderPath)
        {
            using (var compressedStream = new MemoryStream())
            {
                await _blobFileAccess.Download(bucketId, blobPath.RenameToZip(), compressedStream);
                compressedStream.Seek(0, SeekOrigin.Begin);
                using (var decompressionStream = new ZipArchive(compressedStream, ZipArchiveMode.Read))
                {
                    var entry = decompressionStream.Entries.First();
                    using (var entryStream = entry.Open())
                    {
                        // With an upload of "docs/a.json", the entry is "a.json", so the file
                        // lands at localFolderPath plus "a.json".
                        var localFilePath = Path.Combine(localFolderPath, entry.Name);
                        using (var fileStream = new FileStream(localFilePath, FileMode.Create, FileAccess.Write))
                        {
                            await entryStream.CopyToAsync(fileStream);
                        }

                        return localFilePath;
                    }
                }
            }
        }
    }
}
