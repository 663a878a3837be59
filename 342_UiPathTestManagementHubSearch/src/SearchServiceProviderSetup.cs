/*
 * Registers search services in the dependency container, choosing one set of implementations from
 * the SearchProvider value read from configuration. Lucene wires up a local index stack: the
 * accessor factory, the updater, the read and write services, reindexing and an event handler.
 * TestManager sends reads to a proxy, and None installs no-op services. AddSearchConfig binds
 * LuceneNetConfiguration and SearchConfiguration, AddMappingProfiles adds the search AutoMapper
 * profile, and AddDbContext supplies a SearchIndexDbContext built on each resolution.
 */
using System;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Search.Handlers;
using UiPath.TestManagementHub.Search.Mapping;
using UiPath.TestManagementHub.Search.Persistence;
using UiPath.TestManagementHub.Search.Services;
using UiPath.TestManagementHub.Search.Services.Impl;

namespace UiPath.TestManagementHub.Search;

public static class SearchServiceProviderSetup
{
    public static void AddSearch(this IServiceCollection services, IConfiguration configuration)
    {
        var config = configuration.GetConfig<SearchConfiguration>();

        // Any provider value not listed below throws ArgumentOutOfRangeException, so registration
        // stops instead of leaving ISearchServiceRead unregistered.
        switch (config.SearchProvider)
        {
            case SearchProvider.Lucene:
                // Only this case registers ISearchServiceWrite, IDocumentUpdater and
                // SearchHandler, so under the other providers nothing registered here resolves
                // them.
                services.AddSingleton<IIndexAccessorFactory, IndexAccessorWrapperFactory>()
                    .AddSingleton<IDocumentUpdater, DocumentUpdater>()
                    .AddTransient<ISearchServiceRead, SearchServiceRead>()
                    .AddSingleton<ISearchServiceWrite, SearchServiceWrite>()
                    .AddSingleton<IReindexService, ReindexService>()
                    .AddSingleton<SearchHandler>()
                    .AddEventHandler<SearchHandler>();
                break;

            case SearchProvider.TestManager:
                // TestManager and None both use NoOpReindexService, so reindex requests complete
                // at once and never report a rebuild in progress.
                services.AddTransient<ISearchServiceRead, ProxySearchService>();
                services.AddSingleton<IReindexService, NoOpReindexService>();
                break;

            case SearchProvider.None:
                services.AddTransient<ISearchServiceRead, NoOpSearchServiceRead>();
                services.AddSingleton<IReindexService, NoOpReindexService>();
                break;

            default:
                throw new ArgumentOutOfRangeException(nameof(configuration), $"SearchProvider {config.SearchProvider} not handled.");
        }
    }

    public static void AddMappingProfiles(IMapperConfigurationExpression mc)
    {
        mc.AddProfile<SearchProfile>();
    }

    public static void AddSearchConfig(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddConfig<LuceneNetConfiguration>(configuration);
        services.AddConfig<SearchConfiguration>(configuration);
    }

    public static void AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
    {
        // Each resolution builds a new context with the IContextPropertiesProvider from the
        // resolving provider, while every context shares the same DbContextOptions instance.
        services.AddTransient((s) =>
        {
            var contextProviders = s.GetRequiredService<IContextPropertiesProvider>();

            return new SearchIndexDbContext(contextProviders, dbContextOptions);
        });
    }
}
