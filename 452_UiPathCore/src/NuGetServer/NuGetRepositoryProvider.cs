/*
 * Creates and caches NuGet server package repositories: one per tenant under the packages folder's
 * Tenants/<tenant name> directory, plus one shared activities repository. A tenant repository is
 * built lazily on its first lookup by name or id and kept for the life of this provider. Each
 * tenant repository is wired so that every package added or removed is broadcast on the
 * Packages.Added or Packages.Removed coordination channel. GetAuthenticationService builds an
 * API-key check from the tenant's NuGet.Packages.ApiKey setting. A repository that fails to build
 * is logged and replaced by a generic exception carrying a feed-in-use message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Abp.Configuration;
using Abp.MultiTenancy;
using NuGet;
using NuGet.Server.Core.Infrastructure;
using Castle.Core.Logging;
using ILogger = Castle.Core.Logging.ILogger;
using UiPath.Core.Extensions;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Coordination;
using UiPath.Core.NugetServer.Events;
using UiPath.Core.Services.MultiTenancy;
using UiPath.Core.Resources;

namespace UiPath.Core.NuGetServer
{
    public class NuGetRepositoryProvider : INuGetRepositoryProvider
    {
        private readonly TenantManager _tenantManager;
        private readonly SettingManager _settingManager;
        private readonly INodeCoordination _nodeCoordination;
        private readonly ILogger _logger;
        /// <summary>
        /// Cache keyed by tenant id. Entries are never removed, and GetByTenant locks on the
        /// dictionary itself for every access.
        /// </summary>
        private readonly Dictionary<int, IServerPackageRepository> _repositories = new Dictionary<int, IServerPackageRepository>();

        /// <summary>
        /// Used only on the creation-failure paths; all other logging goes through the
        /// constructor-supplied _logger.
        /// </summary>
        public ILogger Logger { get; set; }

        private IServerPackageRepository _activitiesRepository;
        /// <summary>
        /// Created lazily with double-checked locking, so concurrent first reads build only one
        /// repository, holding the packages under ActivitiesFolderPath.
        /// </summary>
        public IServerPackageRepository ActivitiesRepository
        {
            get
            {
                if (_activitiesRepository == null)
                {
                    lock (_activitiesLock)
                    {
                        if (_activitiesRepository == null)
                        {
                            // Delisting and framework filtering are off, symbols packages are
                            // ignored, and a push cannot overwrite an existing package. File
                            // system monitoring follows configuration.
                            var activitySettings = new DictionarySettingsProvider(new Dictionary<string, bool>()
                            {
                                {"enableDelisting", false},
                                {"enableFrameworkFiltering", false},
                                {"ignoreSymbolsPackages", true},
                                {"allowOverrideExistingPackageOnPush", false},
                                {"enableFileSystemMonitoring", ConfigurationReader.EnableFileSystemMonitoring},
                            });

                            // "~" becomes ".", so a setting such as ~/Activities resolves to
                            // ./Activities under the application base directory.
                            var activitiesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationReader.ActivitiesFolderPath.Replace("~", "."));
                            try
                            {
                                // Unlike tenant repositories, this one gets no NuGet logger and no
                                // change notifications.
                                _activitiesRepository = new ServerPackageRepository(activitiesPath, new CryptoHashProvider("SHA512"), activitySettings, null);
                            }
                            catch (Exception e)
                            {
                                Logger.Error("Creating activities nuget repository failed.", e);
                                // The field stays null after a failure, so the next read attempts
                                // creation again.
                                throw new Exception(ErrorMessages.ActivitiesFeedInUse);
                            }
                        }
                    }
                }
                return _activitiesRepository;
            }
        }

        /// <summary>
        /// Declared after the property, but as a field initializer it is set at construction,
        /// before the getter can lock on it.
        /// </summary>
        private readonly object _activitiesLock = new object();

        public NuGetRepositoryProvider(TenantManager tenantManager, SettingManager settingManager, INodeCoordination nodeCoordination, ILogger logger)
        {
            _tenantManager = tenantManager;
            _settingManager = settingManager;
            _nodeCoordination = nodeCoordination;
            _logger = logger;
        }

        public IServerPackageRepository GetByTenantName(string tenantName)
        {
            // Both lookups go through GetByTenant, so a tenant's name and its id return the same
            // cached repository.
            var tenant = _tenantManager.FindByTenancyName(tenantName);
            return GetByTenant(tenant);
        }

        public IServerPackageRepository GetByTenantId(int tenantId)
        {
            var tenant = _tenantManager.FindById(tenantId);
            return GetByTenant(tenant);
        }

        public ApiKeyPackageAuthenticationService GetAuthenticationService(string tenantName)
        {
            var tenant = _tenantManager.FindByTenancyName(tenantName);
            var nuGetApiKey = _settingManager.GetSettingValueForTenant("NuGet.Packages.ApiKey", tenant.Id);
            // The first argument is true only when the setting holds a non-blank key; for example,
            // an empty setting passes false with an empty key.
            return new ApiKeyPackageAuthenticationService(!String.IsNullOrWhiteSpace(nuGetApiKey), nuGetApiKey);
        }

        private IServerPackageRepository GetByTenant(UiTenant tenant)
        {
            // Lookup and creation run under one lock, so two first requests for the same tenant
            // create one repository. This also serializes creation across different tenants.
            lock (_repositories)
            {
                if (_repositories.ContainsKey(tenant.Id))
                {
                    return _repositories[tenant.Id];
                }

                var settings = new DictionarySettingsProvider(new Dictionary<string, bool>()
                {
                    { "enableDelisting", false },
                    { "enableFrameworkFiltering", false },
                    { "ignoreSymbolsPackages", true },
                    { "allowOverrideExistingPackageOnPush", false },
                    { "enableFileSystemMonitoring", ConfigurationReader.EnableFileSystemMonitoring },
                });

                // The folder is named after the tenant name while the cache is keyed by id.
                // Example: with PackagesFolderPath ~/Packages and tenant Default, this gives
                // base/./Packages/Tenants/Default.
                var packagesPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationReader.PackagesFolderPath.Replace("~", "."), "Tenants", tenant.Name);
                // No NuGet logger is passed when server logging is disabled in configuration.
                var nuGetLogger = ConfigurationReader.EnableNugetServerLogging ? new UiNugetLogger(_logger) : null;
                try
                {
                    var repository = new ServerPackageRepository(packagesPath, new CryptoHashProvider("SHA512"), settings, nuGetLogger);
                    // This local is captured by the handlers below and becomes the nullable tenant
                    // id sent to other nodes.
                    var tenantId = tenant.Id;
                    // Every local change is broadcast. Errors while notifying are logged and
                    // swallowed here rather than escaping the event handler.
                    repository.PackageAdded += (sender, e) =>
                    {
                        try
                        {
                            NotifyPackageAdded(tenantId, e.Package);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex);
                        }
                    };

                    repository.PackageRemoved += (sender, e) =>
                    {
                        try
                        {
                            NotifyPackageRemoved(tenantId, e.Package);
                        }
                        catch (Exception ex)
                        {
                            _logger.Error(ex);
                        }
                    };

                    // Cached only after construction and event wiring succeed, so a failed
                    // creation is retried on the next lookup.
                    _repositories[tenant.Id] = repository;

                    return repository;
                }
                catch (Exception e)
                {
                    Logger.Error(string.Format("Creating tenant nuget repository failed for tenant {0}.", tenant.Name), e);
                    // The original exception reaches the log but not the caller, which sees only
                    // the feed-in-use message.
                    throw new Exception(ErrorMessages.TenantFeedInUse);
                }
            }
        }

        private void NotifyPackageAdded(int? tenantId, ServerPackage package)
        {
            // The payload carries the whole ServerPackage; receiving nodes add its metadata to
            // their own repository for the same tenant.
            _nodeCoordination.Notify("Packages.Added", new PackageChangeEventData(tenantId, package));
        }

        private void NotifyPackageRemoved(int? tenantId, ServerPackage package)
        {
            _nodeCoordination.Notify("Packages.Removed", new PackageChangeEventData(tenantId, package));
        }
    }
}
