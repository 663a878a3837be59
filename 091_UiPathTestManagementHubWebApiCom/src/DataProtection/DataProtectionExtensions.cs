/*
 * Sets up ASP.NET Core data protection under a fixed application name. Keys are stored through
 * DataProtectionDbContext, and each key's XML is encrypted with XmlDataProtector before it is
 * stored. The framework's key ring hosted service is then swapped for
 * SynchronizedDataProtectionHostedService. ScopedXmlRepository opens a fresh DI scope for each
 * read or write, so the long-lived key management options never hold a context. AddDbContext has
 * to be called separately so that the context can be resolved from those scopes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.DataProtection.KeyManagement;
using Microsoft.AspNetCore.DataProtection.Repositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.WebApiCommon.DataProtection.Persistence;

namespace UiPath.TestManagementHub.WebApiCommon.DataProtection;

public static class DataProtectionExtensions
{
    /// <summary>
    /// Data protection isolates payloads by application name, so every host sharing the key table
    /// must use this same value to unprotect each other's data.
    /// </summary>
    private const string DataProtectionApplicationName = "TestManager";
    /// <summary>
    /// Compared with the short type name of a registered implementation type, not with its full
    /// name.
    /// </summary>
    private const string DataProtectionHostedServiceName = "DataProtectionHostedService";

    public static IServiceCollection AddDatabaseDataProtection(this IServiceCollection services)
    {
        services.AddDataProtection()
            .SetApplicationName(DataProtectionApplicationName)
            .PersistKeysToSql()
            .ProtectKeysWithAesEncryptionKey();

        // Must run after AddDataProtection, because the descriptor being replaced is only
        // registered by that call; otherwise the replacement throws.
        ReplaceDataProtectionHostServiceWithSyncedVersion(services);

        return services;
    }

    /// <summary>
    /// Registers the context as transient. Every instance it creates reuses the same captured
    /// dbContextOptions.
    /// </summary>
    public static void AddDbContext(IServiceCollection services, DbContextOptions dbContextOptions)
    {
        services.AddTransient(s =>
        {
            var contextPropertiesProvider = s.GetRequiredService<IContextPropertiesProvider>();
            var context = new DataProtectionDbContext(contextPropertiesProvider, dbContextOptions);
            return context;
        });
    }

    private static void ReplaceDataProtectionHostServiceWithSyncedVersion(IServiceCollection services)
    {
        // Matches by type name only. A descriptor registered with a factory or an instance has a
        // null ImplementationType, so it is never matched here.
        var dataProtectionHostedService = services.FirstOrDefault(d => d.ImplementationType?.Name == DataProtectionHostedServiceName);

        if (dataProtectionHostedService is null)
        {
            throw new ApplicationException($"Failed to replace Service: {DataProtectionHostedServiceName} with SynchronizedDataProtectionHostedService. This is necessary to ensure synchronized key chain initialization.");
        }

        services.Remove(dataProtectionHostedService);
        // TryAddEnumerable adds this IHostedService only if the same implementation type is not
        // already registered, so the synchronized service appears at most once.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IHostedService, SynchronizedDataProtectionHostedService>());
    }

    private static IDataProtectionBuilder PersistKeysToSql(this IDataProtectionBuilder builder)
    {
        // The delegate runs when KeyManagementOptions is first built. It receives the scope
        // factory, not a context, so no DbContext is captured for the app's lifetime.
        builder.Services.AddOptions<KeyManagementOptions>()
            .Configure<IServiceScopeFactory>((options, scopeFactory) =>
            {
                // Each read and write builds its repository on a new context from its own
                // scope.
                options.XmlRepository = new ScopedXmlRepository(scopeFactory);
            });

        return builder;
    }

    private static IDataProtectionBuilder ProtectKeysWithAesEncryptionKey(this IDataProtectionBuilder builder)
    {
        builder.Services.AddOptions<KeyManagementOptions>()
            .Configure<ILogger<XmlDataProtector>, IKeyProvider>((options, logger, keyProvider) =>
            {
                // Use the custom XmlDataProtector for encryption
                options.XmlEncryptor = new XmlDataProtector(logger, keyProvider);
            });

        return builder;
    }

    /// <summary>
    /// Bridges the key manager's long-lived XmlRepository slot to the transient
    /// DataProtectionDbContext.
    /// </summary>
    private sealed class ScopedXmlRepository : IXmlRepository
    {
        private readonly IServiceScopeFactory _scopeFactory;

        public ScopedXmlRepository(IServiceScopeFactory scopeFactory) => _scopeFactory = scopeFactory;

        public IReadOnlyCollection<XElement> GetAllElements()
        {
            // Disposing the scope at the end of the method also disposes the context it created.
            // Each call therefore gets its own short-lived context.
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<DataProtectionDbContext>();
            return new DataProtectionKeyXmlRepository(context).GetAllElements();
        }

        public void StoreElement(XElement element, string friendlyName)
        {
            using var scope = _scopeFactory.CreateScope();
            var context = scope.ServiceProvider.GetRequiredService<DataProtectionDbContext>();
            new DataProtectionKeyXmlRepository(context).StoreElement(element, friendlyName);
        }
    }
}
