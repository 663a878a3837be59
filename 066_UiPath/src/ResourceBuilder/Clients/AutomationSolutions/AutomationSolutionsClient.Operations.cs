using UiPath.Solutions.Core;
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Clients.AutomationSolutions
{
    /// <summary>
    /// The client's constructor and the members of the service contract that the other parts of
    /// this class don't hold. Each sends its path, query, headers and body through
    /// GeneratedClientSupport; the routes follow the operation names and the routes of the members
    /// beside them.
    /// </summary>
    public partial class AutomationSolutionsClient
    {
        private readonly HttpClient _httpClient;
        private readonly IJsonSerializer _jsonSerializer;

        public AutomationSolutionsClient(ClientConfig configuration, HttpClient httpClient, IJsonSerializer jsonSerializer)
            : base(configuration, jsonSerializer)
        {
            _httpClient = httpClient;
            _jsonSerializer = jsonSerializer;
        }

        private Task<T> Send<T>(string method, string url, object body, (string, object)[] headers, CancellationToken cancellationToken) =>
            GeneratedClientSupport.SendAsync<T>(_httpClient, _jsonSerializer, method, url, body, headers, cancellationToken);

        private static string Url(string path, params (string, object)[] query) => GeneratedClientSupport.Url(path, query);

        private static string Path(object value) => GeneratedClientSupport.Path(value);

        public virtual Task<Guid> Configurations_PostAsync(CreateConfigurationCommand command, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<Guid>("POST", Url($"api/configurations"), command, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<SaveConfigurationResourceResponseDto> Configurations_SaveConfigPropertiesAsync(Guid configurationKey, string resourceKey, IEnumerable<ConfigurationPropertyDto> properties, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<SaveConfigurationResourceResponseDto>("PUT", Url($"api/configurations/{Path(configurationKey)}/resources/{Path(resourceKey)}"), properties, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<LookupResource>> Lookups_TargetAsync(string kind = null, string type = null, string search = null, int? skip = null, int? take = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<LookupResource>>("GET", Url($"api/lookups/target", ("kind", kind), ("type", type), ("search", search), ("skip", skip), ("take", take)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<LookupResource>> Lookups_Target2Async(Guid? deploymentKey = null, string resourceKey = null, string search = null, int? skip = null, int? take = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<LookupResource>>("GET", Url($"api/lookups/deployment-target", ("deploymentKey", deploymentKey), ("resourceKey", resourceKey), ("search", search), ("skip", skip), ("take", take)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<FileResponse> MessageBus_ReceiveMessageAsync(string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<FileResponse>("POST", Url($"api/message-bus"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<ResourceMetadataDto>> Metadata_GetAsync(string scope = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<ResourceMetadataDto>>("GET", Url($"api/metadata", ("scope", scope)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<LocationDto>> Packages_GetPublishLocationsAsync(string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<LocationDto>>("GET", Url($"api/packages/publish-locations"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<BlobFileAccessDto> Packages_DownloadAsync(Guid packageVersionKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<BlobFileAccessDto>("GET", Url($"api/packages/versions/{Path(packageVersionKey)}/download"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<Guid> Packages_UploadAsync(Stream body = null, Guid? locationKey = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<Guid>("POST", Url($"api/packages/upload", ("locationKey", locationKey)), body, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PackageInfo> Packages_GetPackageAsync(Guid packageKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PackageInfo>("GET", Url($"api/packages/{Path(packageKey)}"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task Packages_DeletePackageAsync(Guid packageKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"api/packages/{Path(packageKey)}"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PackageVersionInfoDto> Packages_GetVersionAsync(Guid packageVersionKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PackageVersionInfoDto>("GET", Url($"api/packages/versions/{Path(packageVersionKey)}"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task Packages_DeleteVersionAsync(Guid packageVersionKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"api/packages/versions/{Path(packageVersionKey)}"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<RcsFolderHierarchy>> ResourceCatalog_GetFoldersAsync(Guid solutionProjectKey, Guid? folderKey = null, bool? includeSolutionFolders = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<RcsFolderHierarchy>>("GET", Url($"api/resource-catalog/{Path(solutionProjectKey)}/folders", ("folderKey", folderKey), ("includeSolutionFolders", includeSolutionFolders)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfRcsFolderHierarchy> ResourceCatalog_SearchFoldersAsync(string searchTerm = null, Guid? folderKey = null, int? skip = null, int? take = null, bool? includeSolutionFolders = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfRcsFolderHierarchy>("GET", Url($"api/resource-catalog/folders/search", ("searchTerm", searchTerm), ("folderKey", folderKey), ("skip", skip), ("take", take), ("includeSolutionFolders", includeSolutionFolders)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfRcsEntityModel> ResourceCatalog_GetResourcesAsync(Guid solutionProjectKey, Guid? folderKey = null, int? skip = null, int? take = null, IEnumerable<string> entityKinds = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfRcsEntityModel>("GET", Url($"api/resource-catalog/{Path(solutionProjectKey)}/resources", ("folderKey", folderKey), ("skip", skip), ("take", take), ("entityKinds", entityKinds)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfRcsEntityModel> ResourceCatalog_GetAllResourcesAsync(Guid solutionProjectKey, Guid? folderKey = null, IEnumerable<string> entityKinds = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfRcsEntityModel>("GET", Url($"api/resource-catalog/{Path(solutionProjectKey)}/resources/all", ("folderKey", folderKey), ("entityKinds", entityKinds)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfRcsEntityModel> ResourceCatalog_SearchResourcesAsync(Guid solutionProjectKey, string searchTerm = null, Guid? folderKey = null, int? skip = null, int? take = null, IEnumerable<string> entityKinds = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfRcsEntityModel>("GET", Url($"api/resource-catalog/{Path(solutionProjectKey)}/resources/search", ("searchTerm", searchTerm), ("folderKey", folderKey), ("skip", skip), ("take", take), ("entityKinds", entityKinds)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentSearchItemDto> Search_SearchDeploymentsAsync(DeploymentsSearchRequest filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentSearchItemDto>("POST", Url($"api/search/deployments"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentSearchItemDto> Search_SearchDeployments2Async(DeploymentsSearchRequest filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentSearchItemDto>("POST", Url($"api/v2/search/deployments"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentResourceInfo> Search_SearchDeploymentResourcesAsync(Guid deploymentKey, SearchCommand searchCommand, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentResourceInfo>("POST", Url($"api/search/deployments/{Path(deploymentKey)}/resources"), searchCommand, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentResourceInfo> Search_SearchDeploymentResources2Async(Guid deploymentKey, SearchCommand searchCommand, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentResourceInfo>("POST", Url($"api/v2/search/deployments/{Path(deploymentKey)}/resources"), searchCommand, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfPackageVersionInfo> Search_SearchPackageVersionsAsync(Guid packageKey, PackageVersionSearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfPackageVersionInfo>("POST", Url($"api/search/packages/{Path(packageKey)}/versions"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfPackageVersionInfo> Search_SearchPackageVersions2Async(Guid packageKey, PackageVersionSearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfPackageVersionInfo>("POST", Url($"api/v2/search/packages/{Path(packageKey)}/versions"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfPackageInfo> Search_SearchPackagesAsync(SearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfPackageInfo>("POST", Url($"api/search/packages"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfPackageInfo> Search_SearchPackages2Async(SearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfPackageInfo>("POST", Url($"api/v2/search/packages"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectInfo> Search_SearchProjectsAsync(SearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectInfo>("POST", Url($"api/search/projects"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectInfo> Search_SearchProjects2Async(SearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectInfo>("POST", Url($"api/v2/search/projects"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectInfo> Search_SearchProjects3Async(SearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectInfo>("POST", Url($"api/search/solution-projects"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectInfo> Search_SearchProjects4Async(SearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectInfo>("POST", Url($"api/v2/search/solution-projects"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentResourceDetailsInfo> Search_SearchDeploymentResourceDetailsAsync(Guid deploymentKey, SearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentResourceDetailsInfo>("POST", Url($"api/search/deployments/{Path(deploymentKey)}/resource-details"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentResourceDetailsInfo> Search_SearchDeploymentResourceDetails2Async(Guid deploymentKey, SearchFilter filter, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentResourceDetailsInfo>("POST", Url($"api/v2/search/deployments/{Path(deploymentKey)}/resource-details"), filter, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectResourceInfo> Search_SearchProjectResourcesAsync(Guid projectKey, SearchCommand searchCommand, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectResourceInfo>("POST", Url($"api/search/projects/{Path(projectKey)}/resources"), searchCommand, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectResourceInfo> Search_SearchProjectResources2Async(Guid projectKey, SearchCommand searchCommand, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectResourceInfo>("POST", Url($"api/v2/search/projects/{Path(projectKey)}/resources"), searchCommand, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectResourceInfo> Search_SearchProjectResources3Async(Guid projectKey, SearchCommand searchCommand, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectResourceInfo>("POST", Url($"api/search/solution-projects/{Path(projectKey)}/resources"), searchCommand, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectResourceInfo> Search_SearchProjectResources4Async(Guid projectKey, SearchCommand searchCommand, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectResourceInfo>("POST", Url($"api/v2/search/solution-projects/{Path(projectKey)}/resources"), searchCommand, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyDictionary<string, object>> Settings_GetFeatureFlagsAsync(string nameSpace = null, string ngVersion = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyDictionary<string, object>>("GET", Url($"api/settings/feature-flags", ("nameSpace", nameSpace), ("ngVersion", ngVersion)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyDictionary<string, object>> Settings_GetCanaryFlagsAsync(string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyDictionary<string, object>>("GET", Url($"api/settings/canary-flags"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyDictionary<string, object>> Settings_GetSettingsAsync(string nameSpace = null, string ngVersion = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyDictionary<string, object>>("GET", Url($"api/settings", ("nameSpace", nameSpace), ("ngVersion", ngVersion)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<ServiceTranslations>> Translations_GetAsync(string lang = null, string scope = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<ServiceTranslations>>("GET", Url($"api/translations", ("lang", lang), ("scope", scope)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<string>> Users_GetPermissionsAsync(string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<string>>("GET", Url($"api/users/permissions"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentValidationResultDto> Deployments_GetValidationResultAsync(Guid deploymentKey, SolutionDeploymentAction? deploymentAction = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentValidationResultDto>("GET", Url($"api/deployments/{Path(deploymentKey)}/validation-result", ("deploymentAction", deploymentAction)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentItemDto> Deployments_GetByKeyAsync(Guid deploymentKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentItemDto>("GET", Url($"api/deployments/{Path(deploymentKey)}"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task Deployments_DeleteAsync(Guid deploymentKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"api/deployments/{Path(deploymentKey)}"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentRunStatus> Deployments_GetDeploymentInstanceStatusAsync(string instanceId, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentRunStatus>("GET", Url($"api/deployments/{Path(instanceId)}/status"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentItemDto> Deployments_PostAsync(DeploymentRequest request, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentItemDto>("POST", Url($"api/deployments"), request, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentDto> Deployments_DeployAsync(DeploymentAutoRequest request, Guid? locationKey = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentDto>("POST", Url($"api/deployments/deploy", ("locationKey", locationKey)), request, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentRunResponse> Deployments_RunAsync(Guid deploymentKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentRunResponse>("POST", Url($"api/deployments/{Path(deploymentKey)}/run"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentActivateResponse> Deployments_ActivateAsync(Guid deploymentKey, string instanceId = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentActivateResponse>("POST", Url($"api/deployments/{Path(deploymentKey)}/activate", ("instanceId", instanceId)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentItemDto> Deployments_UpgradeAsync(Guid deploymentKey, Guid? packageVersionKey = null, DeploymentUpgradeRequest upgradeRequest = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentItemDto>("POST", Url($"api/deployments/{Path(deploymentKey)}/upgrade", ("packageVersionKey", packageVersionKey)), upgradeRequest, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentItemDto> Deployments_UpgradeDeployedConfigurationAsync(Guid deploymentKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentItemDto>("POST", Url($"api/deployments/{Path(deploymentKey)}/upgrade-configuration"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<DeploymentResourceDifferences>> Deployments_UpgradeDifferencesAsync(Guid deploymentKey, string resourceKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<DeploymentResourceDifferences>>("GET", Url($"api/deployments/{Path(deploymentKey)}/resources/{Path(resourceKey)}/upgrade-differences"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<FolderDto>> Deployments_GetDeploymentFoldersAsync(Guid deploymentKey, Guid? expandKey = null, int? skip = null, int? take = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<FolderDto>>("GET", Url($"api/deployments/{Path(deploymentKey)}/folders", ("expandKey", expandKey), ("skip", skip), ("take", take)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<FolderContextDto> Deployments_GetDeploymentFolderContextAsync(Guid deploymentKey, Guid folderKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<FolderContextDto>("GET", Url($"api/deployments/{Path(deploymentKey)}/folders/{Path(folderKey)}"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentResourcesAsync(Guid deploymentKey, Guid? folderKey = null, string kind = null, int? skip = null, int? take = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentResourceInfo>("GET", Url($"api/deployments/{Path(deploymentKey)}/resources", ("folderKey", folderKey), ("kind", kind), ("skip", skip), ("take", take)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentResourceInfo> Deployments_GetDeploymentFilteredResourcesAsync(Guid deploymentKey, DeploymentsGetResourcesFilter model, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentResourceInfo>("POST", Url($"api/deployments/{Path(deploymentKey)}/resources"), model, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task Deployments_RemoveResourceLinkAsync(Guid deploymentKey, string resourceKey = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"api/deployments/{Path(deploymentKey)}/link", ("resourceKey", resourceKey)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<ResourceFileGroup>> Deployments_GetFilesSummaryAsync(Guid deploymentKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<ResourceFileGroup>>("GET", Url($"api/deployments/{Path(deploymentKey)}/files/summary"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<IReadOnlyList<DependencyFileNameDto>> Deployments_GetFilesNamesForGroupAsync(Guid deploymentKey, string resourceKind = null, int? skip = null, int? take = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<DependencyFileNameDto>>("GET", Url($"api/deployments/{Path(deploymentKey)}/files/names", ("resourceKind", resourceKind), ("skip", skip), ("take", take)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DependencyFileDto> Deployments_GetResourceFileDetailsAsync(Guid deploymentKey, string fileKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<DependencyFileDto>("GET", Url($"api/deployments/{Path(deploymentKey)}/files/{Path(fileKey)}"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<ConfigResourcePropertiesDto> Deployments_GetDeploymentConfigPropertiesAsync(Guid deploymentKey, string resourceKey, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<ConfigResourcePropertiesDto>("GET", Url($"api/deployments/{Path(deploymentKey)}/resources/{Path(resourceKey)}/configuration"), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<bool> Deployments_ResetDeploymentConfigPropertiesAsync(Guid deploymentKey, string resourceKey, ResetConfigurationSource? configurationSource = null, string x_uipath_as_version = null, CancellationToken cancellationToken = default) =>
            Send<bool>("POST", Url($"api/deployments/{Path(deploymentKey)}/resources/{Path(resourceKey)}/configuration/reset", ("configurationSource", configurationSource)), null, [("x-uipath-as-version", x_uipath_as_version)], cancellationToken);

        public virtual Task<DeploymentDto> Deployments_Deploy2Async(DeploymentAutoRequest request, Guid? locationKey = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentDto>("POST", Url($"api/v2/deployments/deploy", ("locationKey", locationKey)), request, [], cancellationToken);

        public virtual Task<DeploymentRunResponse> Deployments_Run2Async(Guid deploymentKey, CancellationToken cancellationToken = default) =>
            Send<DeploymentRunResponse>("POST", Url($"api/v2/deployments/{Path(deploymentKey)}/run"), null, [], cancellationToken);

        public virtual Task<DeploymentActivateResponse> Deployments_Activate2Async(Guid deploymentKey, string instanceId = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentActivateResponse>("POST", Url($"api/v2/deployments/{Path(deploymentKey)}/activate", ("instanceId", instanceId)), null, [], cancellationToken);

        public virtual Task<DeploymentItemDto> Deployments_Upgrade2Async(Guid deploymentKey, Guid? packageVersionKey = null, DeploymentUpgradeRequest upgradeRequest = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentItemDto>("POST", Url($"api/v2/deployments/{Path(deploymentKey)}/upgrade", ("packageVersionKey", packageVersionKey)), upgradeRequest, [], cancellationToken);

        public virtual Task<DeploymentItemDto> Deployments_UpgradeDeployedConfiguration2Async(Guid deploymentKey, CancellationToken cancellationToken = default) =>
            Send<DeploymentItemDto>("POST", Url($"api/v2/deployments/{Path(deploymentKey)}/upgrade-configuration"), null, [], cancellationToken);

        public virtual Task<IReadOnlyList<DeploymentResourceDifferences>> Deployments_UpgradeDifferences2Async(Guid deploymentKey, string resourceKey, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<DeploymentResourceDifferences>>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/resources/{Path(resourceKey)}/upgrade-differences"), null, [], cancellationToken);

        public virtual Task<IReadOnlyList<FolderDto>> Deployments_GetDeploymentFolders2Async(Guid deploymentKey, Guid? expandKey = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<FolderDto>>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/folders", ("expandKey", expandKey), ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task<DeploymentRunResponse> Deployments_Uninstall2Async(Guid deploymentKey, string instanceId = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentRunResponse>("POST", Url($"api/v2/deployments/{Path(deploymentKey)}/uninstall", ("instanceId", instanceId)), null, [], cancellationToken);

        public virtual Task<DeploymentValidationContext> Deployments_GetDeploymentContext2Async(Guid deploymentKey, CancellationToken cancellationToken = default) =>
            Send<DeploymentValidationContext>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/context"), null, [], cancellationToken);

        public virtual Task<DeploymentResourceReplacementDto> Deployments_LinkExistingResource2Async(Guid deploymentKey, DeploymentResourceLinkRequest request, CancellationToken cancellationToken = default) =>
            Send<DeploymentResourceReplacementDto>("POST", Url($"api/v2/deployments/{Path(deploymentKey)}/link"), request, [], cancellationToken);

        public virtual Task Deployments_RemoveResourceLink2Async(Guid deploymentKey, string resourceKey = null, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"api/v2/deployments/{Path(deploymentKey)}/link", ("resourceKey", resourceKey)), null, [], cancellationToken);

        public virtual Task<IReadOnlyList<ResourceFileGroup>> Deployments_GetFilesSummary2Async(Guid deploymentKey, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<ResourceFileGroup>>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/files/summary"), null, [], cancellationToken);

        public virtual Task<IReadOnlyList<DependencyFileNameDto>> Deployments_GetFilesNamesForGroup2Async(Guid deploymentKey, string resourceKind = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<DependencyFileNameDto>>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/files/names", ("resourceKind", resourceKind), ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task<DependencyFileDto> Deployments_GetResourceFileDetails2Async(Guid deploymentKey, string fileKey, CancellationToken cancellationToken = default) =>
            Send<DependencyFileDto>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/files/{Path(fileKey)}"), null, [], cancellationToken);

        public virtual Task<ConfigResourcePropertiesDto> Deployments_GetDeploymentConfigProperties2Async(Guid deploymentKey, string resourceKey, CancellationToken cancellationToken = default) =>
            Send<ConfigResourcePropertiesDto>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/resources/{Path(resourceKey)}/configuration"), null, [], cancellationToken);

        public virtual Task<bool> Deployments_ResetDeploymentConfigProperties2Async(Guid deploymentKey, string resourceKey, ResetConfigurationSource? configurationSource = null, CancellationToken cancellationToken = default) =>
            Send<bool>("POST", Url($"api/v2/deployments/{Path(deploymentKey)}/resources/{Path(resourceKey)}/configuration/reset", ("configurationSource", configurationSource)), null, [], cancellationToken);

        public virtual Task<DeploymentValidationResultDto> Deployments_Validate2Async(Guid deploymentKey, SolutionDeploymentAction? deploymentAction = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentValidationResultDto>("POST", Url($"api/v2/deployments/{Path(deploymentKey)}/validate", ("deploymentAction", deploymentAction)), null, [], cancellationToken);

        public virtual Task<PageInfoDtoOfDeploymentHistoryItemDto> Deployments_GetDeploymentHistory2Async(Guid deploymentKey, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfDeploymentHistoryItemDto>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/history", ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task<DeploymentResourceConflictResolveDto> Deployments_SetDeploymentResourceConflictAction2Async(Guid deploymentKey, string resourceKey, DeploymentResourceValidationAction? action = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentResourceConflictResolveDto>("PATCH", Url($"api/v2/deployments/{Path(deploymentKey)}/resources/{Path(resourceKey)}/conflict-action", ("action", action)), null, [], cancellationToken);

        public virtual Task<DeploymentEntitiesDto> Deployments_GetEntities2Async(Guid deploymentKey, Guid? folderKey = null, CancellationToken cancellationToken = default) =>
            Send<DeploymentEntitiesDto>("GET", Url($"api/v2/deployments/{Path(deploymentKey)}/entities", ("folderKey", folderKey)), null, [], cancellationToken);

        public virtual Task<IReadOnlyList<LookupResource2>> Lookups_Target22Async(string kind = null, string type = null, string search = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<LookupResource2>>("GET", Url($"api/v2/lookups/target", ("kind", kind), ("type", type), ("search", search), ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task<IReadOnlyList<LookupResource2>> Lookups_Target23Async(Guid? deploymentKey = null, string resourceKey = null, string search = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<LookupResource2>>("GET", Url($"api/v2/lookups/deployment-target", ("deploymentKey", deploymentKey), ("resourceKey", resourceKey), ("search", search), ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task Projects_BulkImportAsync(Guid projectKey, ProjectResourceReference projectResourceReference, CancellationToken cancellationToken = default) =>
            Send<object>("POST", Url($"api/projects/{Path(projectKey)}/import"), projectResourceReference, [], cancellationToken);

        public virtual Task<ProjectImportStatusDto> Projects_ImportStatusAsync(Guid projectKey, CancellationToken cancellationToken = default) =>
            Send<ProjectImportStatusDto>("GET", Url($"api/projects/{Path(projectKey)}/import-status"), null, [], cancellationToken);

        public virtual Task<ProjectDto> Projects_PutAsync(Guid projectKey, ProjectUpdateModel model, CancellationToken cancellationToken = default) =>
            Send<ProjectDto>("PUT", Url($"api/projects/{Path(projectKey)}"), model, [], cancellationToken);

        public virtual Task Projects_DeleteAsync(Guid projectKey, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"api/projects/{Path(projectKey)}"), null, [], cancellationToken);

        public virtual Task<ProjectDto> Projects_GetAsync(Guid projectKey, CancellationToken cancellationToken = default) =>
            Send<ProjectDto>("GET", Url($"api/projects/{Path(projectKey)}"), null, [], cancellationToken);

        public virtual Task<ProjectDto> Projects_PostAsync(ProjectCreateRequest createRequest, CancellationToken cancellationToken = default) =>
            Send<ProjectDto>("POST", Url($"api/projects"), createRequest, [], cancellationToken);

        public virtual Task<Guid?> Projects_PublishAsync(Guid projectKey, PublishRequest request, CancellationToken cancellationToken = default) =>
            Send<Guid?>("POST", Url($"api/projects/{Path(projectKey)}/publish"), request, [], cancellationToken);

        public virtual Task<PageInfoDtoOfFolderDto> Projects_GetProjectFoldersAsync(Guid projectKey, Guid? expandKey = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfFolderDto>("GET", Url($"api/projects/{Path(projectKey)}/folders", ("expandKey", expandKey), ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task Projects_ConfigureResourceAsync(Guid projectKey, string resourceKey, IEnumerable<ProjectResourcePropertyDto> properties, CancellationToken cancellationToken = default) =>
            Send<object>("PUT", Url($"api/projects/{Path(projectKey)}/resources/{Path(resourceKey)}"), properties, [], cancellationToken);

        public virtual Task<IReadOnlyList<ProjectResourcePropertyDto>> Projects_GetResourceAsync(Guid projectKey, string resourceKey, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<ProjectResourcePropertyDto>>("GET", Url($"api/projects/{Path(projectKey)}/resources/{Path(resourceKey)}"), null, [], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectResourceInfo> Projects_GetResourcesAsync(Guid projectKey, Guid? folderKey = null, string kind = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectResourceInfo>("GET", Url($"api/projects/{Path(projectKey)}/resources", ("folderKey", folderKey), ("kind", kind), ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectResourceInfo> Projects_GetFilteredResourcesAsync(Guid projectKey, ProjectsGetResourcesFilter filter, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectResourceInfo>("POST", Url($"api/projects/{Path(projectKey)}/resources"), filter, [], cancellationToken);

        public virtual Task Projects_DeleteResourceAsync(Guid projectKey, IEnumerable<ProjectRemoveResourceInfo> removedResources, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"api/projects/{Path(projectKey)}/resources"), removedResources, [], cancellationToken);

        public virtual Task<PageInfoDtoOfResourceStats> Projects_GetProjectResourceStatsAsync(Guid projectKey, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfResourceStats>("GET", Url($"api/projects/{Path(projectKey)}/resource-stats", ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task<PageInfoDtoOfProjectResourceInfo> Projects_GetTenantResourcesAsync(Guid projectKey, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfProjectResourceInfo>("GET", Url($"api/projects/{Path(projectKey)}/tenantresources", ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task<IReadOnlyList<FolderDto>> Projects_GetResourceFoldersAsync(Guid projectKey, string resourceKey, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<FolderDto>>("GET", Url($"api/projects/{Path(projectKey)}/resources/{Path(resourceKey)}/folders"), null, [], cancellationToken);

        public virtual Task Projects_DeleteFileAsync(Guid projectKey, IEnumerable<string> fileKeys, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"api/projects/{Path(projectKey)}/files"), fileKeys, [], cancellationToken);

        public virtual Task<IReadOnlyList<DependencyFileNameDto>> Projects_GetFilesNamesForGroupAsync(Guid projectKey, string resourceKind = null, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<DependencyFileNameDto>>("GET", Url($"api/projects/{Path(projectKey)}/files/names", ("resourceKind", resourceKind), ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task Projects_SyncResourceAsync(Guid projectKey, string resourceKey, SyncOption? option = null, CancellationToken cancellationToken = default) =>
            Send<object>("POST", Url($"api/projects/{Path(projectKey)}/resources/{Path(resourceKey)}/sync", ("option", option)), null, [], cancellationToken);

        public virtual Task<IReadOnlyList<ResourceFileGroup>> Projects_GetFilesSummaryAsync(Guid projectKey, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<ResourceFileGroup>>("GET", Url($"api/projects/{Path(projectKey)}/files/summary"), null, [], cancellationToken);

        public virtual Task<DependencyFileDto> Projects_GetResourceFileDetailsAsync(Guid projectKey, string fileKey, CancellationToken cancellationToken = default) =>
            Send<DependencyFileDto>("GET", Url($"api/projects/{Path(projectKey)}/files/{Path(fileKey)}"), null, [], cancellationToken);

        public virtual Task<PageInfoDtoOfSlimPackageVersionInfo> Projects_GetPublishedPackageVersionsAsync(Guid projectKey, int? skip = null, int? take = null, CancellationToken cancellationToken = default) =>
            Send<PageInfoDtoOfSlimPackageVersionInfo>("GET", Url($"api/projects/{Path(projectKey)}/package-versions", ("skip", skip), ("take", take)), null, [], cancellationToken);

        public virtual Task Projects_UploadFilesAsync(Guid solutionProjectKey, string resourceApiVersion = null, string resourceKind = null, CancellationToken cancellationToken = default) =>
            Send<object>("POST", Url($"api/projects/{Path(solutionProjectKey)}/files", ("resourceApiVersion", resourceApiVersion), ("resourceKind", resourceKind)), null, [], cancellationToken);

        public virtual Task<SolutionProjectEntitiesDto> Projects_GetEntitiesAsync(Guid projectKey, Guid? folderKey = null, CancellationToken cancellationToken = default) =>
            Send<SolutionProjectEntitiesDto>("GET", Url($"api/projects/{Path(projectKey)}/entities", ("folderKey", folderKey)), null, [], cancellationToken);

        public virtual Task<FileResponse> BlobFileAccess_GetAsync(string a = null, string r = null, string s = null, CancellationToken cancellationToken = default) =>
            Send<FileResponse>("GET", Url($"api/blob-file-access", ("a", a), ("r", r), ("s", s)), null, [], cancellationToken);

        public virtual Task BlobFileAccess_PostAsync(string accountKey = null, string request = null, string signature = null, string authorizationToken = null, CancellationToken cancellationToken = default) =>
            Send<object>("POST", Url($"api/blob-file-access", ("accountKey", accountKey), ("request", request), ("signature", signature), ("authorizationToken", authorizationToken)), null, [], cancellationToken);
    }
}
