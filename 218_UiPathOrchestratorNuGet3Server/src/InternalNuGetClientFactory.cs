/*
 * Creates an InternalNuGetClient for a given internal feed, resolving a fresh definition store and
 * content store for it through the injected factory delegates. The logger is created once for the
 * InternalNuGetClient type and shared by every client this factory builds.
 */
using System;

using Abp.Dependency;

using Castle.Core.Logging;

using UiPath.Orchestrator.NuGet3.Server.Stores;
using UiPath.Orchestrator.Packages;

namespace UiPath.Orchestrator.NuGet3.Server
{
    public sealed class InternalNuGetClientFactory : ITransientDependency
    {
        private readonly Func<InternalFeedInfo, IPackageDefinitionStore> _definitionStoreFactory;
        private readonly Func<InternalFeedInfo, IPackageContentStore> _contentStoreFactory;
        private readonly ILogger _logger;

        public InternalNuGetClientFactory(Func<InternalFeedInfo, IPackageDefinitionStore> definitionStoreFactory,
            Func<InternalFeedInfo, IPackageContentStore> contentStoreFactory,
            ILoggerFactory loggerFactory)
        {
            _definitionStoreFactory = definitionStoreFactory;
            _contentStoreFactory = contentStoreFactory;
            _logger = loggerFactory.Create(typeof(InternalNuGetClient));
        }

        /// <summary>
        /// A null feed throws ArgumentNullException before either store factory is called.
        /// </summary>
        public InternalNuGetClient Create(InternalFeedInfo feed)
        {
            if (feed == null)
            {
                throw new ArgumentNullException(nameof(feed));
            }

            return new InternalNuGetClient(feed, 
                _definitionStoreFactory(feed), 
                _contentStoreFactory(feed), 
                _logger);
        }
    }
}
