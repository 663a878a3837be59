/*
 * Extension methods that register the library's pluggable providers into the builder's service
 * collection and return the same builder, so calls can be chained. Most of them use TryAdd, so the
 * first registration for a contract wins and later calls for that contract are ignored.
 * AddAccessProvider instead uses Add and puts a wrapper between consumers and the caller's
 * provider. Default lifetimes differ: the typed storage factory and the cache provider default to
 * singleton, and the others default to scoped.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using UiPath.ResourceBuilder.Config;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Helpers;
using UiPath.ResourceBuilder.Services;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.ResourceBuilder;

[ExcludeFromCodeCoverage]
public static class ConfigurationExtensions
{
    /// <summary>
    /// Registering the concrete type as well lets consumers resolve TFactory directly. The
    /// interface entry and the concrete entry are separate type-based descriptors, so as singletons
    /// they resolve to two distinct instances, not one shared object.
    /// </summary>
    public static IConfigurationBuilder AddFileStorageProviderFactory<TFactory>(this IConfigurationBuilder builder, ServiceLifetime serviceLifetime = ServiceLifetime.Singleton)
        where TFactory : class, IFileStorageProviderFactory
    {
        // Register factory under its base contract and concrete type (idempotent)
        builder.Services.TryAdd(new ServiceDescriptor(typeof(IFileStorageProviderFactory), typeof(TFactory), serviceLifetime));
        builder.Services.TryAdd(new ServiceDescriptor(typeof(TFactory), typeof(TFactory), serviceLifetime));
        builder.Services.TryAdd(new ServiceDescriptor(typeof(IFileStorageProviderFactory), typeof(TFactory), serviceLifetime));

        return builder;
    }

    /// <summary>
    /// This delegate-based variant defaults to scoped rather than singleton. It is skipped entirely
    /// if any IFileStorageProviderFactory is already registered, including one from the generic
    /// overload.
    /// </summary>
    public static IConfigurationBuilder AddFileStorageProviderFactory(this IConfigurationBuilder builder, Func<IServiceProvider, IFileStorageProviderFactory> implementationFactory, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped)
    {
        builder.Services.TryAdd(new ServiceDescriptor(typeof(IFileStorageProviderFactory), implementationFactory, serviceLifetime));
        return builder;
    }

    /// <summary>
    /// Uses Add rather than TryAdd, so calling this twice appends extra descriptors. Resolving a
    /// single IAccessProvider then returns the last one added, while
    /// IEnumerable&lt;IAccessProvider&gt; yields them all.
    /// </summary>
    public static IConfigurationBuilder AddAccessProvider<TAccessProvider>(this IConfigurationBuilder builder, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped)
        where TAccessProvider : class, IAccessProvider
    {
        var services = builder.Services;
        
        // Register the user's provider
        services.Add(new ServiceDescriptor(typeof(TAccessProvider), typeof(TAccessProvider), serviceLifetime));
        
        // Register IAccessProvider as the wrapper (not the raw user provider)
        services.Add(new ServiceDescriptor(typeof(IAccessProvider), serviceProvider =>
        {
            // The raw provider is resolved through the container rather than constructed, so its
            // own dependencies are injected. It comes from the same scope as the wrapper, so with
            // a scoped lifetime any direct TAccessProvider consumer in that scope shares the
            // wrapped instance.
            var userProvider = serviceProvider.GetRequiredService<TAccessProvider>();
            // Throws InvalidOperationException when logging services have not been added to the
            // container.
            var logger = serviceProvider.GetRequiredService<Microsoft.Extensions.Logging.ILogger<AccessProviderWrapper>>();
            return new AccessProviderWrapper(userProvider, logger);
        }, serviceLifetime));
        
        return builder;
    }

    public static IConfigurationBuilder AddSecretsProvider<TSecretsProvider>(this IConfigurationBuilder builder, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped)
        where TSecretsProvider : class, ISecretsProvider
    {
        builder.Services.TryAdd(new ServiceDescriptor(typeof(ISecretsProvider), typeof(TSecretsProvider), serviceLifetime));

        return builder;
    }

    public static IConfigurationBuilder AddSecretsProvider<TSecretsProvider>(this IConfigurationBuilder builder, Func<IServiceProvider, ISecretsProvider> implementationFactory, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped)
        where TSecretsProvider : class, ISecretsProvider
    {
        // The delegate builds the instance whenever the lifetime calls for a new one. The
        // registration is skipped if an ISecretsProvider is already present.
        builder.Services.TryAdd(new ServiceDescriptor(typeof(ISecretsProvider), implementationFactory, serviceLifetime));

        return builder;
    }

    /// <summary>
    /// The singleton default means one cache provider instance is shared across all scopes and
    /// requests.
    /// </summary>
    public static IConfigurationBuilder AddCacheProvider<TCacheProvider>(this IConfigurationBuilder builder, ServiceLifetime serviceLifetime = ServiceLifetime.Singleton)
        where TCacheProvider : class, ICacheProvider
    {
        builder.Services.TryAdd(new ServiceDescriptor(typeof(ICacheProvider), typeof(TCacheProvider), serviceLifetime));

        return builder;
    }

    public static IConfigurationBuilder AddArtifactResourceSpecEnhancer<TArtifactResourceSpecEnhancer>(this IConfigurationBuilder builder, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped)
        where TArtifactResourceSpecEnhancer : class, IArtifactResourceSpecEnhancer
    {
        builder.Services.TryAdd(new ServiceDescriptor(typeof(IArtifactResourceSpecEnhancer), typeof(TArtifactResourceSpecEnhancer), serviceLifetime));

        return builder;
    }

    public static IConfigurationBuilder AddIpRangeBypassSecretProvider<TIpRangeBypassSecretProvider>(this IConfigurationBuilder builder, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped)
        where TIpRangeBypassSecretProvider : class, IIpRangeBypassSecretProvider
    {
        builder.Services.TryAdd(new ServiceDescriptor(typeof(IIpRangeBypassSecretProvider), typeof(TIpRangeBypassSecretProvider), serviceLifetime));

        return builder;
    }

    /// <summary>
    /// As with the other TryAdd-based methods, a later call with a different type leaves the first
    /// registration in place.
    /// </summary>
    public static IConfigurationBuilder AddSolutionDefinitionFactory<TSolutionDefinitionFactory>(this IConfigurationBuilder builder, ServiceLifetime serviceLifetime = ServiceLifetime.Scoped)
    where TSolutionDefinitionFactory : class, ISolutionDefinitionFactory
    {
        builder.Services.TryAdd(new ServiceDescriptor(typeof(ISolutionDefinitionFactory), typeof(TSolutionDefinitionFactory), serviceLifetime));

        return builder;
    }
}
