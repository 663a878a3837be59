/*
 * Stores the current solution metadata as JSON in the local cache folder, with a checksum file
 * beside it. A write is skipped in two cases. The first is when the SHA-256 of the new JSON equals
 * a hash already kept in the context items. The second is when the hash equals the checksum
 * already on disk. The in-memory check avoids storage calls altogether, and the checksum file lets
 * a new context skip rewriting unchanged metadata. Every failure is logged rather than thrown, so
 * callers such as LegacySolutionDefinitionProvider can call WriteAsync without guarding it.
 */
using System.Text;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Helpers
{
    public class LocalCacheFolderMetadataWriter
    {
        private readonly IFileStorageProvider fileStorageProvider;
        private readonly ISerializerProxy serializerProxy;
        private readonly IMetadataReader metadataReader;
        private readonly ILogger logger;

        /// <summary>
        /// This key differs from the definition-hash key, so both hashes can sit in the same
        /// context items without overwriting each other.
        /// </summary>
        private const string MetadataHashItemKey = "__solution_metadata_hash__";

        public LocalCacheFolderMetadataWriter(IFileStorageProvider fileStorageProvider, ISerializerProxy serializerProxy, IMetadataReader metadataReader, ILogger logger)
        {
            this.fileStorageProvider = fileStorageProvider;
            this.serializerProxy = serializerProxy;
            this.metadataReader = metadataReader;
            this.logger = logger;
        }

        /// <summary>
        /// Every exception, including cancellation, ends as a warning log. The method always
        /// completes normally.
        /// </summary>
        public async Task WriteAsync(ISolutionContext context, CancellationToken cancellationToken = default)
        {
            try
            {
                // Get newly created solution metadata
                var metadata = await this.metadataReader.GetAsync(cancellationToken);
                // When there is no metadata, or it serializes to null, nothing is written and no
                // hash is recorded, so the next call tries again.
                if (metadata is null)
                {
                    return;
                }

                // Json-ify metadata object
                var metadataJson = serializerProxy.Serialize(metadata);
                if (metadataJson is null)
                {
                    return;
                }

                // Compute hash of the current metadata
                var newHash = SHA256Hash.Compute(metadataJson);

                // If we already wrote this exact metadata in this provider context, skip expensive FS interactions
                if (context.Items.TryGetValue(MetadataHashItemKey, out var existingValue) && existingValue is string existingHash &&
                    string.Equals(existingHash, newHash, StringComparison.Ordinal))
                {
                    // The hash is unchanged for this context, so the method returns before any
                    // storage call.
                    logger.LogDebug("Skipping metadata cache write, in-memory hash unchanged");
                    return;
                }

                // Check if metadata checksum file exists and compares the same, we can skip saving the files
                try
                {
                    var checksumPath = Path.Combine(LocalCacheFolder.CacheFolderName, LocalCacheFolder.MetadataChecksumFileName);
                    // A missing checksum file means the cache was never written, so the code falls
                    // through to a full write.
                    if (await fileStorageProvider.FileExistsAsync(checksumPath, cancellationToken))
                    {
                        await using (var checksumStream = await fileStorageProvider.OpenFileAsync(checksumPath, cancellationToken))
                        using (var checksumSr = new StreamReader(checksumStream, Encoding.UTF8))
                        {
                            // Trim removes surrounding whitespace and newlines, so a checksum file
                            // ending in a newline still matches the bare hash string.
                            var existingChecksum = (await checksumSr.ReadToEndAsync(cancellationToken)).Trim();
                            if (string.Equals(existingChecksum, newHash, StringComparison.Ordinal))
                            {
                                // store hash to avoid subsequent file checks
                                context.Items[MetadataHashItemKey] = newHash;
                                // Recording the hash first means later calls on this context stop
                                // at the in-memory check and never reopen the file.
                                logger.LogDebug("Skipping metadata cache write, persisted hash unchanged");
                                return;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If we cannot read the checksum, log and proceed to (re)write the metadata file anyway
                    logger.LogDebug(ex, "Failed to read existing metadata checksum; will rewrite cache");
                }

                // Persist metadata json file in cache folder
                var metadataPath = Path.Combine(LocalCacheFolder.CacheFolderName, LocalCacheFolder.MetadataFileName);
                // The bytes are UTF-8 of the same string that was hashed, so the checksum
                // describes exactly what is stored.
                using var metadataStream = new MemoryStream(Encoding.UTF8.GetBytes(metadataJson));
                await this.fileStorageProvider.WriteFileAsync(metadataPath, metadataStream, cancellationToken);

                // Also write checksum file next to metadata so we can skip writes if unchanged in the future
                using var checksumWriter = new MemoryStream(Encoding.UTF8.GetBytes(newHash));
                // The checksum is written only after the metadata write succeeds. If the metadata
                // write throws, the old checksum stays and no longer equals the new hash, so the
                // next call rewrites both files.
                await this.fileStorageProvider.WriteFileAsync(Path.Combine(LocalCacheFolder.CacheFolderName, LocalCacheFolder.MetadataChecksumFileName), checksumWriter, cancellationToken);

                // Cache hash in context
                context.Items[MetadataHashItemKey] = newHash;

                logger.LogDebug("Written metadata cache files {metadataFile} and {checksumFile}", metadataPath, Path.Combine(LocalCacheFolder.CacheFolderName, LocalCacheFolder.MetadataChecksumFileName));
            }
            catch (Exception ex)
            {
                // The context hash has not been updated at this point, so the next call on the
                // same context retries the whole write.
                logger.LogWarning(ex, "Failed to write local metadata cache");
            }
        }
    }
}
