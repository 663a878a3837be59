using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    #pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended."
    #pragma warning disable 114 // Disable "CS0114 '{derivedDto}.RaisePropertyChanged(String)' hides inherited member 'dtoBase.RaisePropertyChanged(String)'. To make the current member override that implementation, add the override keyword. Otherwise add the new keyword."
    #pragma warning disable 472 // Disable "CS0472 The result of the expression is always 'false' since a value of type 'Int32' is never equal to 'null' of type 'Int32?'
    #pragma warning disable 1573 // Disable "CS1573: Parameter '...' has no matching param tag in the XML comment for ...
    #pragma warning disable 1591 // Disable "CS1591: Missing XML comment for publicly visible type or member ..."

    /// <summary>Automation Solutions API collection</summary>
    [System.CodeDom.Compiler.GeneratedCode("NSwag", "14.0.3.0 (NJsonSchema v11.0.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface IAutomationSolutionsClient
    {
        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Guid> Configurations_PostAsync(CreateConfigurationCommand command, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SaveConfigurationResourceResponseDto> Configurations_SaveConfigPropertiesAsync(System.Guid configurationKey, string resourceKey, System.Collections.Generic.IEnumerable<ConfigurationPropertyDto> properties, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<LookupResource>> Lookups_TargetAsync(string kind = null, string type = null, string search = null, int? skip = null, int? take = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<LookupResource>> Lookups_Target2Async(System.Guid? deploymentKey = null, string resourceKey = null, string search = null, int? skip = null, int? take = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> MessageBus_ReceiveMessageAsync(string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<ResourceMetadataDto>> Metadata_GetAsync(string scope = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<LocationDto>> Packages_GetPublishLocationsAsync(string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<BlobFileAccessDto> Packages_DownloadAsync(System.Guid packageVersionKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Guid> Packages_UploadAsync(System.IO.Stream body = null, System.Guid? locationKey = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PackageInfo> Packages_GetPackageAsync(System.Guid packageKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Packages_DeletePackageAsync(System.Guid packageKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PackageVersionInfoDto> Packages_GetVersionAsync(System.Guid packageVersionKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Packages_DeleteVersionAsync(System.Guid packageVersionKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<RcsFolderHierarchy>> ResourceCatalog_GetFoldersAsync(System.Guid solutionProjectKey, System.Guid? folderKey = null, bool? includeSolutionFolders = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfRcsFolderHierarchy> ResourceCatalog_SearchFoldersAsync(string searchTerm = null, System.Guid? folderKey = null, int? skip = null, int? take = null, bool? includeSolutionFolders = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfRcsEntityModel> ResourceCatalog_GetResourcesAsync(System.Guid solutionProjectKey, System.Guid? folderKey = null, int? skip = null, int? take = null, System.Collections.Generic.IEnumerable<string> entityKinds = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfRcsEntityModel> ResourceCatalog_GetAllResourcesAsync(System.Guid solutionProjectKey, System.Guid? folderKey = null, System.Collections.Generic.IEnumerable<string> entityKinds = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfRcsEntityModel> ResourceCatalog_SearchResourcesAsync(System.Guid solutionProjectKey, string searchTerm = null, System.Guid? folderKey = null, int? skip = null, int? take = null, System.Collections.Generic.IEnumerable<string> entityKinds = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentSearchItemDto> Search_SearchDeploymentsAsync(DeploymentsSearchRequest filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentSearchItemDto> Search_SearchDeployments2Async(DeploymentsSearchRequest filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Search_SearchDeploymentResourcesAsync(System.Guid deploymentKey, SearchCommand searchCommand, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Search_SearchDeploymentResources2Async(System.Guid deploymentKey, SearchCommand searchCommand, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfPackageVersionInfo> Search_SearchPackageVersionsAsync(System.Guid packageKey, PackageVersionSearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfPackageVersionInfo> Search_SearchPackageVersions2Async(System.Guid packageKey, PackageVersionSearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfPackageInfo> Search_SearchPackagesAsync(SearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfPackageInfo> Search_SearchPackages2Async(SearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectInfo> Search_SearchProjectsAsync(SearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectInfo> Search_SearchProjects2Async(SearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectInfo> Search_SearchProjects3Async(SearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectInfo> Search_SearchProjects4Async(SearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceDetailsInfo> Search_SearchDeploymentResourceDetailsAsync(System.Guid deploymentKey, SearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceDetailsInfo> Search_SearchDeploymentResourceDetails2Async(System.Guid deploymentKey, SearchFilter filter, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectResourceInfo> Search_SearchProjectResourcesAsync(System.Guid projectKey, SearchCommand searchCommand, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectResourceInfo> Search_SearchProjectResources2Async(System.Guid projectKey, SearchCommand searchCommand, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectResourceInfo> Search_SearchProjectResources3Async(System.Guid projectKey, SearchCommand searchCommand, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectResourceInfo> Search_SearchProjectResources4Async(System.Guid projectKey, SearchCommand searchCommand, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyDictionary<string, object>> Settings_GetFeatureFlagsAsync(string nameSpace = null, string ngVersion = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyDictionary<string, object>> Settings_GetCanaryFlagsAsync(string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyDictionary<string, object>> Settings_GetSettingsAsync(string nameSpace = null, string ngVersion = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<ServiceTranslations>> Translations_GetAsync(string lang = null, string scope = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<string>> Users_GetPermissionsAsync(string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentValidationResultDto> Deployments_GetValidationResultAsync(System.Guid deploymentKey, SolutionDeploymentAction? deploymentAction = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentItemDto> Deployments_GetByKeyAsync(System.Guid deploymentKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Deployments_DeleteAsync(System.Guid deploymentKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentRunStatus> Deployments_GetDeploymentInstanceStatusAsync(string instanceId, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentItemDto> Deployments_PostAsync(DeploymentRequest request, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentDto> Deployments_DeployAsync(DeploymentAutoRequest request, System.Guid? locationKey = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentRunResponse> Deployments_RunAsync(System.Guid deploymentKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentActivateResponse> Deployments_ActivateAsync(System.Guid deploymentKey, string instanceId = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentItemDto> Deployments_UpgradeAsync(System.Guid deploymentKey, System.Guid? packageVersionKey = null, DeploymentUpgradeRequest upgradeRequest = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentItemDto> Deployments_UpgradeDeployedConfigurationAsync(System.Guid deploymentKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<DeploymentResourceDifferences>> Deployments_UpgradeDifferencesAsync(System.Guid deploymentKey, string resourceKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<FolderDto>> Deployments_GetDeploymentFoldersAsync(System.Guid deploymentKey, System.Guid? expandKey = null, int? skip = null, int? take = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderContextDto> Deployments_GetDeploymentFolderContextAsync(System.Guid deploymentKey, System.Guid folderKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentResourcesAsync(System.Guid deploymentKey, System.Guid? folderKey = null, string kind = null, int? skip = null, int? take = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentFilteredResourcesAsync(System.Guid deploymentKey, DeploymentsGetResourcesFilter model, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<FolderDto>> Deployments_GetDeploymentResourceFoldersAsync(System.Guid deploymentKey, string resourceKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfResourceStats> Deployments_GetDeploymentResourceStatsAsync(System.Guid deploymentKey, int? skip = null, int? take = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentTenantResourcesAsync(System.Guid deploymentKey, int? skip = null, int? take = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentRunResponse> Deployments_UninstallAsync(System.Guid deploymentKey, string instanceId = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentValidationContext> Deployments_GetDeploymentContextAsync(System.Guid deploymentKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentResourceReplacementDto> Deployments_LinkExistingResourceAsync(System.Guid deploymentKey, DeploymentResourceLinkRequest request, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Deployments_RemoveResourceLinkAsync(System.Guid deploymentKey, string resourceKey = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<ResourceFileGroup>> Deployments_GetFilesSummaryAsync(System.Guid deploymentKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<DependencyFileNameDto>> Deployments_GetFilesNamesForGroupAsync(System.Guid deploymentKey, string resourceKind = null, int? skip = null, int? take = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DependencyFileDto> Deployments_GetResourceFileDetailsAsync(System.Guid deploymentKey, string fileKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ConfigResourcePropertiesDto> Deployments_GetDeploymentConfigPropertiesAsync(System.Guid deploymentKey, string resourceKey, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Deployments_ResetDeploymentConfigPropertiesAsync(System.Guid deploymentKey, string resourceKey, ResetConfigurationSource? configurationSource = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentValidationResultDto> Deployments_ValidateAsync(System.Guid deploymentKey, SolutionDeploymentAction? deploymentAction = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentHistoryItemDto> Deployments_GetDeploymentHistoryAsync(System.Guid deploymentKey, int? skip = null, int? take = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentResourceConflictResolveDto> Deployments_SetDeploymentResourceConflictActionAsync(System.Guid deploymentKey, string resourceKey, DeploymentResourceValidationAction? action = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_uipath_as_version">Internal value</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentEntitiesDto> Deployments_GetEntitiesAsync(System.Guid deploymentKey, System.Guid? folderKey = null, string x_uipath_as_version = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DebugProjectResult> SolutionProjects_DebugSolutionAsync(System.Guid tenantKey, System.Guid solutionKey, System.Guid? installationFolderKey = null, string solutionRootFolderName = null, string debugSessionId = null, System.Guid? packageVersionKey = null, bool? forceProvisioning = null, FileParameter resourcesConfiguration = null, FileParameter userDebugOverwrites = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SolutionUninstallResult> SolutionProjects_DeleteAsync(System.Guid tenantKey, System.Guid solutionKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DebugOverwritesResult> SolutionProjects_GetDebugOverwritesAsync(System.Guid tenantKey, System.Guid solutionKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SolutionStatusResponse> SolutionProjects_GetStatusAsync(System.Guid tenantKey, SolutionStatusRequest request, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentValidationResultV2Dto> Deployments_GetValidationResult2Async(System.Guid deploymentKey, SolutionDeploymentAction? deploymentAction = null, DeploymentValidationErrorType? errorKind = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentItemDto> Deployments_GetByKey2Async(System.Guid deploymentKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Deployments_Delete2Async(System.Guid deploymentKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentRunStatus> Deployments_GetDeploymentInstanceStatus2Async(string instanceId, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentItemDto> Deployments_Post2Async(DeploymentRequest request, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentDto> Deployments_Deploy2Async(DeploymentAutoRequest request, System.Guid? locationKey = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentRunResponse> Deployments_Run2Async(System.Guid deploymentKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentActivateResponse> Deployments_Activate2Async(System.Guid deploymentKey, string instanceId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentItemDto> Deployments_Upgrade2Async(System.Guid deploymentKey, System.Guid? packageVersionKey = null, DeploymentUpgradeRequest upgradeRequest = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentItemDto> Deployments_UpgradeDeployedConfiguration2Async(System.Guid deploymentKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<DeploymentResourceDifferences>> Deployments_UpgradeDifferences2Async(System.Guid deploymentKey, string resourceKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<FolderDto>> Deployments_GetDeploymentFolders2Async(System.Guid deploymentKey, System.Guid? expandKey = null, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FolderContextDto> Deployments_GetDeploymentFolderContext2Async(System.Guid deploymentKey, System.Guid folderKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentResources2Async(System.Guid deploymentKey, System.Guid? folderKey = null, string kind = null, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentFilteredResources2Async(System.Guid deploymentKey, DeploymentsGetResourcesFilter model, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<FolderDto>> Deployments_GetDeploymentResourceFolders2Async(System.Guid deploymentKey, string resourceKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfResourceStats> Deployments_GetDeploymentResourceStats2Async(System.Guid deploymentKey, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentTenantResources2Async(System.Guid deploymentKey, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentRunResponse> Deployments_Uninstall2Async(System.Guid deploymentKey, string instanceId = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentValidationContext> Deployments_GetDeploymentContext2Async(System.Guid deploymentKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentResourceReplacementDto> Deployments_LinkExistingResource2Async(System.Guid deploymentKey, DeploymentResourceLinkRequest request, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Deployments_RemoveResourceLink2Async(System.Guid deploymentKey, string resourceKey = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<ResourceFileGroup>> Deployments_GetFilesSummary2Async(System.Guid deploymentKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<DependencyFileNameDto>> Deployments_GetFilesNamesForGroup2Async(System.Guid deploymentKey, string resourceKind = null, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DependencyFileDto> Deployments_GetResourceFileDetails2Async(System.Guid deploymentKey, string fileKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ConfigResourcePropertiesDto> Deployments_GetDeploymentConfigProperties2Async(System.Guid deploymentKey, string resourceKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> Deployments_ResetDeploymentConfigProperties2Async(System.Guid deploymentKey, string resourceKey, ResetConfigurationSource? configurationSource = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentValidationResultDto> Deployments_Validate2Async(System.Guid deploymentKey, SolutionDeploymentAction? deploymentAction = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfDeploymentHistoryItemDto> Deployments_GetDeploymentHistory2Async(System.Guid deploymentKey, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentResourceConflictResolveDto> Deployments_SetDeploymentResourceConflictAction2Async(System.Guid deploymentKey, string resourceKey, DeploymentResourceValidationAction? action = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeploymentEntitiesDto> Deployments_GetEntities2Async(System.Guid deploymentKey, System.Guid? folderKey = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<LookupResource2>> Lookups_Target22Async(string kind = null, string type = null, string search = null, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<LookupResource2>> Lookups_Target23Async(System.Guid? deploymentKey = null, string resourceKey = null, string search = null, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <summary>Assign projectResourceReference to the project</summary>
        /// <returns>Created</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Projects_BulkImportAsync(System.Guid projectKey, ProjectResourceReference projectResourceReference, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProjectImportStatusDto> Projects_ImportStatusAsync(System.Guid projectKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProjectDto> Projects_PutAsync(System.Guid projectKey, ProjectUpdateModel model, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Projects_DeleteAsync(System.Guid projectKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProjectDto> Projects_GetAsync(System.Guid projectKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProjectDto> Projects_PostAsync(ProjectCreateRequest createRequest, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Guid?> Projects_PublishAsync(System.Guid projectKey, PublishRequest request, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<PageInfoDtoOfFolderDto> Projects_GetProjectFoldersAsync(System.Guid projectKey, System.Guid? expandKey = null, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Projects_ConfigureResourceAsync(System.Guid projectKey, string resourceKey, System.Collections.Generic.IEnumerable<ProjectResourcePropertyDto> properties, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<ProjectResourcePropertyDto>> Projects_GetResourceAsync(System.Guid projectKey, string resourceKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<PageInfoDtoOfProjectResourceInfo> Projects_GetResourcesAsync(System.Guid projectKey, System.Guid? folderKey = null, string kind = null, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfProjectResourceInfo> Projects_GetFilteredResourcesAsync(System.Guid projectKey, ProjectsGetResourcesFilter filter, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Projects_DeleteResourceAsync(System.Guid projectKey, System.Collections.Generic.IEnumerable<ProjectRemoveResourceInfo> removedResources, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfResourceStats> Projects_GetProjectResourceStatsAsync(System.Guid projectKey, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        [System.Obsolete]
        System.Threading.Tasks.Task<PageInfoDtoOfProjectResourceInfo> Projects_GetTenantResourcesAsync(System.Guid projectKey, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<FolderDto>> Projects_GetResourceFoldersAsync(System.Guid projectKey, string resourceKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Projects_DeleteFileAsync(System.Guid projectKey, System.Collections.Generic.IEnumerable<string> fileKeys, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<DependencyFileNameDto>> Projects_GetFilesNamesForGroupAsync(System.Guid projectKey, string resourceKind = null, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="option">The operation will be performed based on the given value.
        /// <br />Default behavior - The trigger will be kept running and the resource will be deleted;
        /// <br />Disable triggers - The trigger will be turned of and the resource will be deleted;
        /// <br />Remove trigger - The trigger will be removed and the resource will be deleted;</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Projects_SyncResourceAsync(System.Guid projectKey, string resourceKey, SyncOption? option = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<ResourceFileGroup>> Projects_GetFilesSummaryAsync(System.Guid projectKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DependencyFileDto> Projects_GetResourceFileDetailsAsync(System.Guid projectKey, string fileKey, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<PageInfoDtoOfSlimPackageVersionInfo> Projects_GetPublishedPackageVersionsAsync(System.Guid projectKey, int? skip = null, int? take = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="resourceApiVersion">ApiVersion of the resource</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task Projects_UploadFilesAsync(System.Guid solutionProjectKey, string resourceApiVersion = null, string resourceKind = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SolutionProjectEntitiesDto> Projects_GetEntitiesAsync(System.Guid projectKey, System.Guid? folderKey = null, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="a">The URL of the resource to download</param>
        /// <param name="r">The resource type: B for package</param>
        /// <param name="s">The Shared Access Token (SAS) to use to access the Blob Storage location. Applies only if r parameter is present.</param>
        /// <returns>OK</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<FileResponse> BlobFileAccess_GetAsync(string a = null, string r = null, string s = null, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>Created</returns>
        /// <exception cref="ApiException">A server side error occurred.</exception>
        System.Threading.Tasks.Task BlobFileAccess_PostAsync(string accountKey = null, string request = null, string signature = null, string authorizationToken = null, System.Threading.CancellationToken cancellationToken = default);
    }
}

#pragma warning restore 1591
#pragma warning restore 1573
#pragma warning restore 472
#pragma warning restore 114
#pragma warning restore 108
