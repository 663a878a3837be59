/*
 * Registers resource-builder services in a dependency-injection container. AddResourceBuilder
 * applies the caller's options immediately to decide whether IResourceBuilder is registered. It
 * then hands a ConfigurationBuilder, never given a null section, to the caller's callback and
 * calls Complete last. TryConfigure, AddTranslationsReader and AddMetadataReader set up options
 * and the chained translation and metadata readers. The readers resolve ICacheProvider,
 * IAutomationSolutionsClientProxy and loggers from the container, so these must be registered
 * before resolution or GetRequiredService throws.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.ResourceBuilder.Clients.AutomationSolutions;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Handlers.Resources;
using UiPath.ResourceBuilder.Services.Metadata;
using UiPath.ResourceBuilder.Services.Translations;

namespace UiPath.ResourceBuilder.Config;

[ExcludeFromCodeCoverage]
public static class ServiceCollectionExtensions
{
    public static IServiceCollection AddResourceBuilder(this IServiceCollection services)
    {
        return AddResourceBuilder(services, configuration: null, configure: null, null);
    }

    public static IServiceCollection AddResourceBuilder(this IServiceCollection services,
        Action<IConfigurationBuilder> configure)
    {
        return AddResourceBuilder(services, configuration: null, configure: configure);
    }

    public static IServiceCollection AddResourceBuilder(
        this IServiceCollection services,
        IConfigurationSection? configuration = null,
        Action<IConfigurationBuilder>? configure = null,
        Action<ResourceBuilderOptions>? configureOptions = null)
    {
        ArgumentNullException.ThrowIfNull(services);

        // Replaces a null section with the shared empty one, so the builder never receives null.
        configuration ??= NullConfigurationSection.Instance;

        // make sure the options provider is registered, so we can configure and retrieve options
        services.AddOptions();

        var options = new ResourceBuilderOptions();

        if (configureOptions is not null)
        {
            // The delegate runs twice: now, on a local instance that decides registration, and
            // again whenever the options system builds ResourceBuilderOptions. It must give the
            // same result both times.
            configureOptions(options);
            services.Configure(configureOptions);
        }

        if (options.Enabled)
        {
            // TryAdd keeps any earlier IResourceBuilder registration. When the builder is
            // disabled, nothing is registered at all.
            services.TryAddScoped<IResourceBuilder, ResourceBuilder>();
        }

        var configurationBuilder = new ConfigurationBuilder(services, configuration)
        {
            Enabled = options.Enabled
        };

        if (configure is not null)
        {
            configure(configurationBuilder);
        }

        // Runs only after the caller's callback has had its turn with the builder.
        configurationBuilder.Complete();

        return services;
    }

    /// <summary>
    /// Adds the delegate only if no IConfigureOptions&lt;TOptions&gt; is registered yet, so any
    /// earlier Configure for the type suppresses it. Later Configure calls still add theirs.
    /// </summary>
    public static IServiceCollection TryConfigure<TOptions>(this IServiceCollection services, Action<TOptions> configureOptions)
        where TOptions : class
    {
        if (!services.Any(d => d.ServiceType == typeof(IConfigureOptions<TOptions>)))
        {
            services.Configure(configureOptions);
        }
        return services;
    }

    /// <summary>
    /// Chains the file reader into the solutions reader, and that into the caching reader.
    /// ITranslationsReader resolves to the caching reader, and because all three are scoped, one
    /// scope shares a single chain. Plain Add is used, so a second call registers duplicates, and
    /// the last registration wins for single resolution.
    /// </summary>
    public static IServiceCollection AddTranslationsReader(this IServiceCollection services)
    {
        services.AddScoped<FileTranslationsReader>();
        services.AddScoped(
            sp => new SolutionsTranslationsReader(
                sp.GetRequiredService<FileTranslationsReader>(),
                sp.GetRequiredService<IAutomationSolutionsClientProxy>(),
                sp.GetRequiredService<ILogger<SolutionsTranslationsReader>>()));
        services.AddScoped(sp => new CachedTranslationsReader(
            sp.GetRequiredService<SolutionsTranslationsReader>(),
            sp.GetRequiredService<ICacheProvider>(),
            sp.GetRequiredService<ILogger<CachedTranslationsReader>>()));
        services.AddScoped<ITranslationsReader>(sp => sp.GetRequiredService<CachedTranslationsReader>());

        // Transient, so every resolution creates a new handler.
        services.AddTransient<ResourceDefinitionRequestHandler>();
        return services;
    }
    
    /// <summary>
    /// Builds the metadata chain file reader, solutions reader (with the singleton patcher), then
    /// caching reader, exposed as ISolutionsMetadataReader. TryAdd makes repeated calls harmless
    /// and keeps earlier registrations.
    /// </summary>
    public static IServiceCollection AddMetadataReader(this IServiceCollection services)
    {
        services.TryAddScoped<FileMetadataReader>();
        services.TryAddSingleton<IMetadataPatcher, MetadataPatcher>();
        // The factory overload infers the service type from the return type, so this registers
        // SolutionsMetadataReader itself.
        services.TryAddScoped(sp => new SolutionsMetadataReader(
            sp.GetRequiredService<IAutomationSolutionsClientProxy>(),
            sp.GetRequiredService<FileMetadataReader>(),
            sp.GetRequiredService<IMetadataPatcher>(),
            sp.GetRequiredService<ILogger<SolutionsMetadataReader>>())
        );

        services.TryAddScoped(sp => new CachedMetadataReader(
            sp.GetRequiredService<ICacheProvider>(),
            sp.GetRequiredService<SolutionsMetadataReader>(),
            sp.GetRequiredService<ILogger<CachedMetadataReader>>()
        ));

        services.TryAddScoped<ISolutionsMetadataReader>(sp => sp.GetRequiredService<CachedMetadataReader>());
        return services;
    }
}
