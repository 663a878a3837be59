/*
 * Creates MultiFileSolutionDefinitionProvider instances. It keeps the storage, serializer and
 * metadata dependencies passed at construction, and on every GetProviderAsync call it passes them,
 * with a typed logger made from the injected logger factory, to a new provider. Like the legacy
 * factory, it carries no per-call state, so it can serve any number of provider requests.
 */
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.Solutions.Core;

namespace UiPath.ResourceBuilder.Helpers
{
    public class MultiFileSolutionDefinitionFactory : ISolutionDefinitionFactory
    {
        private readonly IFileStorageProviderFactory fileStorageProviderFactory;
        private readonly IJsonSerializerFactory jsonSerializerFactory;
        private readonly IMetadataReader metadataReader;
        private readonly ILoggerFactory loggerFactory;

        public MultiFileSolutionDefinitionFactory(IFileStorageProviderFactory fileStorageProviderFactory, IJsonSerializerFactory jsonSerializerFactory, IMetadataReader metadataReader, ILoggerFactory loggerFactory)
        {
            this.fileStorageProviderFactory = fileStorageProviderFactory;
            this.jsonSerializerFactory = jsonSerializerFactory;
            this.metadataReader = metadataReader;
            this.loggerFactory = loggerFactory;
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. The cancellation token is
        /// accepted but not used, and each call returns a new provider instance.
        /// </summary>
        public Task<ISolutionDefinitionProvider> GetProviderAsync(CancellationToken cancellationToken)
        {
            var logger = loggerFactory.CreateLogger<MultiFileSolutionDefinitionProvider>();
            return Task.FromResult<ISolutionDefinitionProvider>(new MultiFileSolutionDefinitionProvider(fileStorageProviderFactory, jsonSerializerFactory, metadataReader, logger));
        }
    }
}
