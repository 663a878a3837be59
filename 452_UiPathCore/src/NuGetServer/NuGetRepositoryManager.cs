/*
 * Decides where the current tenant's packages live, then gets, adds and deletes packages there.
 * When the tenant's DeploymentUrl setting is non-empty, the work goes to that external NuGet feed.
 * Otherwise it goes to a per-tenant server repository obtained from the injected provider. The
 * repository operations read the tenant id from the current unit of work, so they need an active
 * unit of work with a tenant set. After a successful add or delete, the package name is passed to
 * the auditor provider as the display name of the current audit entry.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Abp.Domain.Services;
using Abp.UI;
using NuGet;
using NuGet.Server.Core.Infrastructure;
using UiPath.Core.Audit.Interfaces;
using UiPath.Core.Model.MultiTenancy;
using UiPath.Core.Resources;
using UiPath.Core.Services.MultiTenancy;
using UiPath.Core.Services.Settings;

namespace UiPath.Core.NuGetServer
{
    public class NuGetRepositoryManager : DomainService, INuGetRepositoryManager
    {
        private readonly INuGetRepositoryProvider _nuGetRepositoryProvider;
        private readonly IUiSettingManager _settingManager;
        private readonly ITenantManager _tenantManager;
        private readonly IPackageRepositoryFactory _packageRepositoryFactory;
        private readonly IAuditorProvider _auditorProvider;

        public NuGetRepositoryManager(INuGetRepositoryProvider nuGetRepositoryProvider, IUiSettingManager settingManager, ITenantManager tenantManager, IPackageRepositoryFactory packageRepositoryFactory, IAuditorProvider auditorProvider)
        {
            _nuGetRepositoryProvider = nuGetRepositoryProvider;
            _settingManager = settingManager;
            _tenantManager = tenantManager;
            _packageRepositoryFactory = packageRepositoryFactory;
            _auditorProvider = auditorProvider;
        }

        /// <summary>
        /// Any exception while creating the external repository is logged and rethrown as a
        /// user-friendly error about the packages repository. Without a DeploymentUrl, the tenant's
        /// local repository is returned.
        /// </summary>
        public IPackageRepository GetCurrentRepository()
        {
            string deploymentUrl = _settingManager.GetSettingValue("DeploymentUrl", UnitOfWorkManager.Current.GetTenantId());
            
            if (!string.IsNullOrEmpty(deploymentUrl))
            {
                try
                {
                    return _packageRepositoryFactory.CreateRepository(deploymentUrl);
                }
                catch (Exception e)
                {
                    Logger.Error("Creating nuget repository with deployment url failed.",e);
                    throw new UserFriendlyException(ErrorMessages.CannotConnectToPackagesRepository);
                }
            }
            
            return GetForCurrentTenant();
        }
        
        /// <summary>
        /// Remote deletion goes through a PackageServer using the tenant's NuGet.Packages.ApiKey.
        /// Only InvalidOperationException is turned into a user-friendly error; other exceptions
        /// propagate. Local deletion removes the package by id and by the version text parsed as a
        /// SemanticVersion.
        /// </summary>
        public void DeletePackage(string packageId, string packageVersion)
        {
            string deploymentUrl = _settingManager.GetSettingValue("DeploymentUrl", UnitOfWorkManager.Current.GetTenantId());
            if (!string.IsNullOrEmpty(deploymentUrl))
            {
                string apiKey = _settingManager.GetSettingValue("NuGet.Packages.ApiKey", UnitOfWorkManager.Current.GetTenantId().Value);
                var packageServer = GetPackageServer(deploymentUrl);

                try
                {
                    packageServer.DeletePackage(apiKey, packageId, packageVersion);
                }
                catch (InvalidOperationException e)
                {
                    Logger.Error("Deleting nuget package failed.", e);
                    throw new UserFriendlyException(ErrorMessages.CannotDeletePackage);
                }

                
            }
            else
            {
                GetForCurrentTenant().RemovePackage(new ServerPackage{ Id = packageId, Version = new SemanticVersion(packageVersion) });
            }
            
            // Reached only when no exception escaped, so a failed delete sets no display name. The
            // null-conditional call skips this step when no auditor provider exists.
            _auditorProvider?.SetCurrentDisplayName($"{packageId}");
        }

        public void AddPackage(Stream packageStream)
        {
            string deploymentUrl = _settingManager.GetSettingValue("DeploymentUrl", UnitOfWorkManager.Current.GetTenantId());
            // The length is read before ZipPackage takes the stream, because the push needs the
            // size. The stream must therefore report its Length.
            long pacakgeSize = packageStream.Length;
            var package = new ZipPackage(packageStream);
           

            if (!string.IsNullOrEmpty(deploymentUrl))
            {
                var packageServer = GetPackageServer(deploymentUrl);
                var apiKey = _settingManager.GetSettingValue("NuGet.Packages.ApiKey", UnitOfWorkManager.Current.GetTenantId());
                // Passes 60000 as the push timeout.
                packageServer.PushPackage(apiKey, package, pacakgeSize, 60000, true);
            }
            else
            {
                GetForCurrentTenant().AddPackage(package);
            }

            // GetFullName supplies the package id and version as the audit display name.
            _auditorProvider?.SetCurrentDisplayName(package.GetFullName());
        }

        /// <summary>
        /// Builds the tenant's feed address from the lowercased tenant name. For example,
        /// defaultUrl X with tenant Default gives X/nuget/feed/default.
        /// </summary>
        public async Task<string> GetPackagesFeedUrlAsync(string defaultUrl) 
        {
            var tenant = await _tenantManager.GetByIdAsync(UnitOfWorkManager.Current.GetTenantId().Value);

            return $"{defaultUrl}/nuget/feed/{tenant.Name.ToLower()}";
        }

        /// <summary>
        /// The activities feed address does not depend on the tenant.
        /// </summary>
        public string GetActivitiesFeedUrl(string defaultUrl) 
        {
            return $"{defaultUrl}/nuget/activities";
        }

        private PackageServer GetPackageServer(string deploymentUrl)
        {
            // Resolves the feed's source through NuGet's default factory and wraps it in a
            // PackageServer with a fixed user agent.
            return new PackageServer(PackageRepositoryFactory.Default.CreateRepository(deploymentUrl).Source, "UiPath");
        }

        /// <summary>
        /// .Value throws if the current unit of work has no tenant id.
        /// </summary>
        private IServerPackageRepository GetForCurrentTenant() => _nuGetRepositoryProvider.GetByTenantId(UnitOfWorkManager.Current.GetTenantId().Value);
    }
}
