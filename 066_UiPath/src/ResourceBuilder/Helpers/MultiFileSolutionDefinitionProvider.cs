using System.Text.Json;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Helpers
{
    /// <summary>
    /// Keeps a solution in several files: the solution itself (key, version, folders and files) in
    /// solution.json, and each resource in its own file under resources/, named by its key. Reading
    /// records, by kind, which file each resource came from, for the errors that name them.
    /// </summary>
    public sealed class MultiFileSolutionDefinitionProvider : ISolutionDefinitionProvider
    {
        public const string SolutionFileName = "solution.json";
        public const string ResourcesFolderName = "resources";
        public const string ResourcePathsItemKey = "__solution_resource_file_paths_by_kind";

        private readonly IFileStorageProviderFactory fileStorageProviderFactory;
        private readonly IJsonSerializerFactory jsonSerializerFactory;
        private readonly IMetadataReader metadataReader;
        private readonly ILogger<MultiFileSolutionDefinitionProvider> logger;
        private readonly IJsonSerializer _caseInsensitiveSerializer;

        public MultiFileSolutionDefinitionProvider(
            IFileStorageProviderFactory fileStorageProviderFactory,
            IJsonSerializerFactory jsonSerializerFactory,
            IMetadataReader metadataReader,
            ILogger<MultiFileSolutionDefinitionProvider> logger)
        {
            this.fileStorageProviderFactory = fileStorageProviderFactory;
            this.jsonSerializerFactory = jsonSerializerFactory;
            this.metadataReader = metadataReader;
            this.logger = logger;
            _caseInsensitiveSerializer = jsonSerializerFactory.Get("CaseInsensitive");
        }

        /// <summary>
        /// Where one resource of the solution is kept.
        /// </summary>
        public sealed record ResourcePathInfo(string Key, string Name, string Path);

        public async Task<SolutionDefinition> ReadAsync(ISolutionContext context, CancellationToken cancellationToken)
        {
            logger.LogInformation("Get solution definition for solution {path}", context.Path);
            var fileStorageProvider = await fileStorageProviderFactory.GetProviderAsync(context, cancellationToken);

            if (!await fileStorageProvider.FileExistsAsync(SolutionFileName, cancellationToken))
            {
                var rootFolderKey = Guid.Parse(context.Path);
                return new SolutionDefinition
                {
                    Key = rootFolderKey,
                    DocVersion = "1.0.0",
                    Folders = [SolutionDefinition.BuildRootFolder(rootFolderKey)]
                };
            }

            var solutionJson = await fileStorageProvider.ReadFileToEndAsync(SolutionFileName, logger, cancellationToken);
            var solution = _caseInsensitiveSerializer.Deserialize<SolutionDefinition>(solutionJson)
                ?? throw new InvalidOperationException($"Failed to deserialize file {SolutionFileName}");
            solution.Resources = [];

            var pathsByKind = new Dictionary<string, List<ResourcePathInfo>>(StringComparer.OrdinalIgnoreCase);
            foreach (var path in (await fileStorageProvider.GetFilesAsync(ResourcesFolderName, "*.json", cancellationToken)).Order(StringComparer.Ordinal))
            {
                var resourceJson = await fileStorageProvider.ReadFileToEndAsync(path, logger, cancellationToken);
                var resource = _caseInsensitiveSerializer.Deserialize<ResourceDefinition>(resourceJson)
                    ?? throw new InvalidOperationException($"Failed to deserialize file {path}");
                solution.Resources.Add(resource);
                if (!pathsByKind.TryGetValue(resource.Kind, out var paths))
                {
                    pathsByKind[resource.Kind] = paths = [];
                }

                paths.Add(new ResourcePathInfo(resource.Key, resource.Name, path));
            }

            context.Items[ResourcePathsItemKey] = pathsByKind;

            var definitionHelper = new SolutionDefinitionHelper(metadataReader, logger);
            await definitionHelper.ReplaceDuplicateKeysAsync(solution, cancellationToken);

            return solution;
        }

        /// <summary>
        /// Writes the solution file and one file per resource, and deletes the files of resources
        /// that the solution no longer holds.
        /// </summary>
        public async Task WriteAsync(ISolutionContext context, SolutionDefinition solution, CancellationToken cancellationToken)
        {
            if (context.IsReadOnly)
            {
                return;
            }

            var fileStorageProvider = await fileStorageProviderFactory.GetProviderAsync(context, cancellationToken);
            try
            {
                var solutionFile = new SolutionDefinition
                {
                    Key = solution.Key,
                    DocVersion = solution.DocVersion,
                    Folders = solution.Folders,
                    Files = solution.Files,
                    ExtensionData = solution.ExtensionData
                };
                await fileStorageProvider.WriteFileAsync(SolutionFileName, JsonSerializer.Serialize(solutionFile), cancellationToken);

                var written = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var resource in solution.Resources)
                {
                    var path = Path.Combine(ResourcesFolderName, resource.Key + ".json");
                    await fileStorageProvider.WriteFileAsync(path, JsonSerializer.Serialize(resource), cancellationToken);
                    written.Add(path);
                }

                foreach (var path in await fileStorageProvider.GetFilesAsync(ResourcesFolderName, "*.json", cancellationToken))
                {
                    if (!written.Contains(path))
                    {
                        await fileStorageProvider.DeleteFileAsync(path, cancellationToken);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to write solution {solution}", context.Path);
                throw;
            }

            var solutionSerializer = new JsonSerializerProxy(Microsoft.Extensions.Logging.Abstractions.NullLogger<JsonSerializerProxy>.Instance, jsonSerializerFactory);
            var metadataWriter = new LocalCacheFolderMetadataWriter(fileStorageProvider, solutionSerializer, metadataReader, logger);
            await metadataWriter.WriteAsync(context, cancellationToken);
        }

        public async Task DeleteFilesAsync(ISolutionContext context, FileDefinition[] filesToDelete, CancellationToken cancellationToken)
        {
            if (filesToDelete is null || filesToDelete.Length == 0 || context.IsReadOnly)
            {
                return;
            }

            var fileStorageProvider = await fileStorageProviderFactory.GetProviderAsync(context, cancellationToken);
            foreach (var file in filesToDelete)
            {
                try
                {
                    await fileStorageProvider.DeleteFileAsync(Path.Combine(Solutions.Core.Abstractions.KnownArchiveFolders.ResourceFiles, file.Name), cancellationToken);
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Failed to delete solution file {fileName}", file.Name);
                }
            }
        }
    }
}
