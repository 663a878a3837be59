/*
 * Reads and writes a solution definition kept as one JSON file at the storage root, and deletes
 * resource files from the ResourceFiles folder. ReadAsync parses the file, or builds a one-folder
 * definition when the file is absent, and records a SHA-256 of the raw text in context.Items.
 * WriteAsync serializes the definition and compares its hash with that stored value to skip
 * unchanged writes. After a real write it refreshes the local metadata cache through
 * LocalCacheFolderMetadataWriter. Read-only contexts are never written to or deleted from.
 */
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Helpers
{
    public sealed class LegacySolutionDefinitionProvider : ISolutionDefinitionProvider
    {
        private readonly IFileStorageProviderFactory fileStorageProviderFactory;
        private readonly IJsonSerializerFactory jsonSerializerFactory;
        private readonly IMetadataReader metadataReader;
        private readonly ILogger<LegacySolutionDefinitionProvider> logger;
        /// <summary>
        /// Used only for reading, so JSON property names are matched regardless of case.
        /// </summary>
        private readonly IJsonSerializer _caseInsensitiveSerializer;
        private const string SolutionDefinitionJson = "solutionResourcesDefinition.json";
        /// <summary>
        /// Key in context.Items under which the hash of the last text read or written is kept, so a
        /// later WriteAsync on the same context can tell whether anything changed.
        /// </summary>
        private const string HashItemKey = "__solution_resource_file_hash__";

        public LegacySolutionDefinitionProvider(
            IFileStorageProviderFactory fileStorageProviderFactory,
            IJsonSerializerFactory jsonSerializerFactory,
            IMetadataReader metadataReader,
            ILogger<LegacySolutionDefinitionProvider> logger)
        {
            this.fileStorageProviderFactory = fileStorageProviderFactory;
            this.jsonSerializerFactory = jsonSerializerFactory;
            this.metadataReader = metadataReader;
            this.logger = logger;
            this._caseInsensitiveSerializer = this.jsonSerializerFactory.Get("CaseInsensitive");
        }

        public async Task<SolutionDefinition> ReadAsync(ISolutionContext context, CancellationToken cancellationToken)
        {
            logger.LogInformation("Get solution definition for solution {path}", context.Path);

            // Get the associated file storage provider
            var fileStorageProvider = await fileStorageProviderFactory.GetProviderAsync(context, cancellationToken);

            // Verify that legacy solution definition JSON file exists
            if (!await fileStorageProvider.FileExistsAsync(SolutionDefinitionJson, cancellationToken))
            {
                // The context path must be a GUID string, because Guid.Parse throws
                // FormatException otherwise. This runs outside the try below, so that failure is
                // not logged here. The GUID becomes both the solution key and the key of its
                // single root folder.
                var rootFolderKey = Guid.Parse(context.Path);
                return new SolutionDefinition()
                {
                    Key = rootFolderKey,
                    DocVersion = "1.0.0",
                    Folders = new HashSet<FolderDefinition>()
                    {
                        SolutionDefinition.BuildRootFolder(rootFolderKey)
                    }
                };
            }

            // Attempt to open and parse solution definition file
            try
            {
                var solutionDefinitionFileStream = await fileStorageProvider.OpenFileAsync(SolutionDefinitionJson, cancellationToken);
                // The stream is disposed by await using, and the reader is disposed by using.
                await using (solutionDefinitionFileStream)
                using (var sr = new StreamReader(solutionDefinitionFileStream))
                {
                    var solutionDefinitionJson = await sr.ReadToEndAsync(cancellationToken);
                    sr.Close();

                    // A JSON literal null deserializes to null and is turned into an
                    // InvalidOperationException, which the catch below logs and rethrows.
                    var solution = _caseInsensitiveSerializer.Deserialize<SolutionDefinition>(solutionDefinitionJson)
                        ?? throw new InvalidOperationException($"Failed to deserialize file {SolutionDefinitionJson}");

                    // Store hash in context for later write comparison
                    if (!context.IsReadOnly)
                    {
                        // The hash covers the exact file text, not the parsed object. A read-only
                        // context skips storing it because WriteAsync never writes for such a
                        // context anyway.
                        context.Items[HashItemKey] = SHA256Hash.Compute(solutionDefinitionJson);
                    }

                    var definitionHelper = new SolutionDefinitionHelper(metadataReader, logger);
                    // This runs after the hash is taken. Any change it makes to the definition
                    // gives a different serialized hash, so the next WriteAsync persists that
                    // change.
                    await definitionHelper.ReplaceDuplicateKeysAsync(solution, cancellationToken);

                    return solution;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with the file name and solution path, then rethrown
                // unchanged so callers still see the original error and stack.
                logger.LogError(ex, "Failed to open and read solution definition file {fileName}, for solution {solution}", SolutionDefinitionJson, context.Path);
                throw;
            }
        }

        public async Task WriteAsync(ISolutionContext context, SolutionDefinition solution, CancellationToken cancellationToken)
        {
            // Returns before anything is serialized, so a read-only context also never updates the
            // metadata cache.
            if (context.IsReadOnly)
            {
                return;
            }

            // Get file storage provider
            var fileStorageProvider = await fileStorageProviderFactory.GetProviderAsync(context, cancellationToken);

            // Persist solution definition file
            try
            {
                // Uses System.Text.Json defaults rather than the case-insensitive reader. For
                // example, a file whose property order or spacing differs from this output hashes
                // differently from the same serialized definition, so the first write rewrites the
                // file even when the content is equal.
                var solutionDefinitionJson = JsonSerializer.Serialize(solution);
                var newHash = SHA256Hash.Compute(solutionDefinitionJson);

                // A match skips the file write and also returns before the metadata cache update.
                // The stored value is a string only when this provider put it there; any other
                // value falls through to a normal write.
                if (context.Items.TryGetValue(HashItemKey, out var existingValue) && existingValue is string existingHash &&
                    string.Equals(existingHash, newHash, StringComparison.Ordinal))
                {
                    logger.LogDebug("Skipping write for solution {solution} because content hash unchanged", context.Path);
                    return;
                }

                // The JSON is encoded as UTF-8 bytes, the same text that was hashed, so the stored
                // hash matches what is on disk after the write.
                using var stream = new MemoryStream(Encoding.UTF8.GetBytes(solutionDefinitionJson));
                await fileStorageProvider.WriteFileAsync(SolutionDefinitionJson, stream, cancellationToken);

                // Update stored hash after successful write
                context.Items[HashItemKey] = newHash;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to write solution {solution}", context.Path);
                throw;
            }

            // Get newly created solution metadata & persist json file in cache folder
            var solutionSerializer = new JsonSerializerProxy(Microsoft.Extensions.Logging.Abstractions.NullLogger<JsonSerializerProxy>.Instance, jsonSerializerFactory);
            // LocalCacheFolderMetadataWriter catches and logs its own failures, so a cache problem
            // never fails a definition write that already succeeded.
            var metadataWriter = new LocalCacheFolderMetadataWriter(fileStorageProvider, solutionSerializer, metadataReader, logger);
            await metadataWriter.WriteAsync(context, cancellationToken);
        }

        public async Task DeleteFilesAsync(ISolutionContext context, FileDefinition[] filesToDelete, CancellationToken cancellationToken)
        {
            // A null or empty list, or a read-only context, returns before a storage provider is
            // even requested.
            if (filesToDelete is null || filesToDelete.Length == 0 || context.IsReadOnly)
            {
                return;
            }

            // Get file storage provider
            var fileStorageProvider = await fileStorageProviderFactory.GetProviderAsync(context, cancellationToken);

            // Delete the solution resource files
            foreach (var file in filesToDelete)
            {
                try
                {
                    const string RESOURCE_FILE_FOLDER_NAME = "ResourceFiles";
                    // The path is relative to the storage provider's root, and file.Name is
                    // combined as-is under ResourceFiles.
                    var filePath = Path.Combine(RESOURCE_FILE_FOLDER_NAME, file.Name);
                    await fileStorageProvider.DeleteFileAsync(filePath, cancellationToken);
                }
                catch (Exception ex)
                {
                    // Each failure is logged and the loop moves on to the next file. The caller
                    // never gets an exception for a failed delete.
                    logger.LogError(ex, "Failed to delete solution file {fileName}", file.Name);
                }
            }
        }
    }
}
