using UiPath.Solutions.Core;

#nullable enable

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    /// <summary>
    /// The client's constructor and the members of the service contract that the other part of
    /// this class doesn't hold. Each sends its path, query, headers and body through
    /// GeneratedClientSupport; the routes follow the operation names and the routes of the members
    /// beside them.
    /// </summary>
    public partial class ResourceCatalogClient
    {
        private readonly HttpClient _httpClient;
        private readonly IJsonSerializer _jsonSerializer;

        public ResourceCatalogClient(ClientConfig configuration, HttpClient httpClient, IJsonSerializer jsonSerializer)
            : base(configuration, jsonSerializer)
        {
            _httpClient = httpClient;
            _jsonSerializer = jsonSerializer;
        }

        private Task<T> Send<T>(string method, string url, object? body, (string, object?)[] headers, CancellationToken cancellationToken) =>
            GeneratedClientSupport.SendAsync<T>(_httpClient, _jsonSerializer, method, url, body, headers!, cancellationToken);

        private static string Url(string path, params (string, object?)[] query) => GeneratedClientSupport.Url(path, query!);

        private static string Path(object value) => GeneratedClientSupport.Path(value);

        public virtual Task<EntityModelPaginationResult> Entities_GetAsync(string x_UiPath_Internal_AccountId, int? skip = default, int? take = default, IEnumerable<string>? entityTypes = default, IEnumerable<string>? entitySubType = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, CancellationToken cancellationToken = default) =>
            Send<EntityModelPaginationResult>("GET", Url($"Entities", ("skip", skip), ("take", take), ("entityTypes", entityTypes), ("entitySubType", entitySubType), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId), ("X-UIPATH-OrganizationUnitId", x_UIPATH_OrganizationUnitId), ("X-UIPATH-FolderPath", x_UIPATH_FolderPath), ("X-UIPATH-FolderPath-Encoded", x_UIPATH_FolderPath_Encoded), ("X-UIPATH-FolderKey", x_UIPATH_FolderKey)], cancellationToken);

        public virtual Task<EntityModelPaginationResult> Entities_GetByEntityTypeAsync(string entityType, string x_UiPath_Internal_AccountId, string? name = default, int? skip = default, int? take = default, IEnumerable<string>? entitySubType = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, CancellationToken cancellationToken = default) =>
            Send<EntityModelPaginationResult>("GET", Url($"Entities/{Path(entityType)}", ("name", name), ("skip", skip), ("take", take), ("entitySubType", entitySubType), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId), ("X-UIPATH-OrganizationUnitId", x_UIPATH_OrganizationUnitId), ("X-UIPATH-FolderPath", x_UIPATH_FolderPath), ("X-UIPATH-FolderPath-Encoded", x_UIPATH_FolderPath_Encoded), ("X-UIPATH-FolderKey", x_UIPATH_FolderKey)], cancellationToken);

        public virtual Task<EntityModelPaginationResult> Entities_SearchAsync(string x_UiPath_Internal_AccountId, string? name = default, int? skip = default, int? take = default, IEnumerable<string>? entityTypes = default, IEnumerable<string>? entitySubType = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, CancellationToken cancellationToken = default) =>
            Send<EntityModelPaginationResult>("GET", Url($"Entities/Search", ("name", name), ("skip", skip), ("take", take), ("entityTypes", entityTypes), ("entitySubType", entitySubType), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId), ("X-UIPATH-OrganizationUnitId", x_UIPATH_OrganizationUnitId), ("X-UIPATH-FolderPath", x_UIPATH_FolderPath), ("X-UIPATH-FolderPath-Encoded", x_UIPATH_FolderPath_Encoded), ("X-UIPATH-FolderKey", x_UIPATH_FolderKey)], cancellationToken);

        public virtual Task<FolderEntityModelCursorPaginationResult> Entities_SearchFolderEntitiesAsync(string x_UiPath_Internal_AccountId, string? name = default, string? pageCursor = default, int? pageSize = default, IEnumerable<string>? entityTypes = default, IEnumerable<string>? entitySubTypes = default, IEnumerable<FolderType>? folderTypes = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<FolderEntityModelCursorPaginationResult>("GET", Url($"Entities/SearchFolderEntities", ("name", name), ("pageCursor", pageCursor), ("pageSize", pageSize), ("entityTypes", entityTypes), ("entitySubTypes", entitySubTypes), ("folderTypes", folderTypes), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<IReadOnlyList<EntityModel>> Entities_GetDependenciesAsync(Guid entityKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<EntityModel>>("GET", Url($"Entities/{Path(entityKey)}/Dependencies", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<IReadOnlyList<string>> Entities_GetPermissionsAsync(string entityType, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<string>>("GET", Url($"Entities/{Path(entityType)}/Permissions", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId), ("X-UIPATH-OrganizationUnitId", x_UIPATH_OrganizationUnitId), ("X-UIPATH-FolderPath", x_UIPATH_FolderPath), ("X-UIPATH-FolderPath-Encoded", x_UIPATH_FolderPath_Encoded), ("X-UIPATH-FolderKey", x_UIPATH_FolderKey)], cancellationToken);

        public virtual Task<IReadOnlyList<FolderDto>> Entities_GetFoldersAsync(string entityType, string x_UiPath_Internal_AccountId, IEnumerable<string>? permissions = default, IEnumerable<FolderType>? folderTypes = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<FolderDto>>("GET", Url($"Entities/{Path(entityType)}/Folders", ("permissions", permissions), ("folderTypes", folderTypes), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<IReadOnlyList<EntityModel>> Entities_GetEntitiesByKeysAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, IEnumerable<Guid>? body = default, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<EntityModel>>("POST", Url($"Entities/GetByKeys", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<FolderHierarchyModelPageResultDto> Folders_GetAsync(string x_UiPath_Internal_AccountId, IEnumerable<FolderType>? folderTypes = default, int? skip = default, int? take = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, CancellationToken cancellationToken = default) =>
            Send<FolderHierarchyModelPageResultDto>("GET", Url($"Folders", ("folderTypes", folderTypes), ("skip", skip), ("take", take), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId), ("X-UIPATH-OrganizationUnitId", x_UIPATH_OrganizationUnitId), ("X-UIPATH-FolderPath", x_UIPATH_FolderPath), ("X-UIPATH-FolderPath-Encoded", x_UIPATH_FolderPath_Encoded), ("X-UIPATH-FolderKey", x_UIPATH_FolderKey)], cancellationToken);

        public virtual Task<TenantStatusDto> Maintenance_StatusAsync(long tenantSyncStatusId, bool? includeDetails = default, string? x_Version = default, string? api_version = default, CancellationToken cancellationToken = default) =>
            Send<TenantStatusDto>("GET", Url($"Maintenance/data-sync/status/{Path(tenantSyncStatusId)}", ("includeDetails", includeDetails), ("api-version", api_version)), null, [("X-Version", x_Version)], cancellationToken);

        public virtual Task<DataSyncProgress> Maintenance_SyncDataProgressAsync(Guid correlationId, string? x_Version = default, string? api_version = default, CancellationToken cancellationToken = default) =>
            Send<DataSyncProgress>("GET", Url($"Maintenance/data-sync/progress/{Path(correlationId)}", ("api-version", api_version)), null, [("X-Version", x_Version)], cancellationToken);

        public virtual Task<IReadOnlyList<Feed>> Maintenance_RegistryAsync(string? x_Version = default, string? api_version = default, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<Feed>>("GET", Url($"Maintenance/registry", ("api-version", api_version)), null, [("X-Version", x_Version)], cancellationToken);

        public virtual Task MessageBus_ReceiveMessageAsync(string? x_Version = default, string? api_version = default, CancellationToken cancellationToken = default) =>
            Send<object>("POST", Url($"MessageBus", ("api-version", api_version)), null, [("X-Version", x_Version)], cancellationToken);

        public virtual Task<TenantMigrationCompatibilityResponse> Migration_GetCompatibilityReportAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationRequest? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantMigrationCompatibilityResponse>("POST", Url($"Migration/{Path(tenantKey)}/{Path(role)}/compatibility-report", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TenantMigrationDataMoveResponse> Migration_PerformPreMaintenanceDataMoveAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationDataMoveRequest? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantMigrationDataMoveResponse>("POST", Url($"Migration/{Path(tenantKey)}/{Path(role)}/pre-maintenance-data-move", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TenantMigrationDataMoveResponse> Migration_PerformDataMoveAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationDataMoveRequest? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantMigrationDataMoveResponse>("POST", Url($"Migration/{Path(tenantKey)}/{Path(role)}/data-move", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TenantMigrationResponse> Migration_SetTenantMaintenanceModeAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationRequest? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantMigrationResponse>("POST", Url($"Migration/{Path(tenantKey)}/{Path(role)}/maintenance-mode", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TenantMigrationResponse> Migration_FinalizeMigrationAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationRequest? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantMigrationResponse>("POST", Url($"Migration/{Path(tenantKey)}/{Path(role)}/finalize", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TenantMigrationResponse> Migration_RollbackMigrationAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationDataMoveRequest? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantMigrationResponse>("POST", Url($"Migration/{Path(tenantKey)}/{Path(role)}/rollback", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TenantMigrationResponse> Migration_CleanupMigrationAsync(string tenantKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationDataMoveRequest? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantMigrationResponse>("POST", Url($"Migration/{Path(tenantKey)}/cleanup", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TenantMigrationPropertiesResponse> Migration_GetMigrationPropertiesAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<TenantMigrationPropertiesResponse>("GET", Url($"Migration/{Path(tenantKey)}/{Path(role)}/properties", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TagNameModelPaginationResult> Search_GetTagsAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TagFilterModel? body = default, CancellationToken cancellationToken = default) =>
            Send<TagNameModelPaginationResult>("POST", Url($"Search/Tags", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TagValueModelPaginationResult> Search_GetTagValuesAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TagValueFilterModel? body = default, CancellationToken cancellationToken = default) =>
            Send<TagValueModelPaginationResult>("POST", Url($"Search/TagValues", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<EntityModelPaginationResult> Search_GetTenantScopedAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, GlobalFilterModel? body = default, CancellationToken cancellationToken = default) =>
            Send<EntityModelPaginationResult>("POST", Url($"Search/Tenant", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<IReadOnlyList<EntityModel>> Search_GetTenantScopedListAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, GlobalFilterModel? body = default, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<EntityModel>>("POST", Url($"Search/Tenant/List", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<long> Search_GetTenantScopedCountAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, GlobalFilterModel? body = default, CancellationToken cancellationToken = default) =>
            Send<long>("POST", Url($"Search/Tenant/Count", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<EntityModelPaginationResult> Search_GetFolderScopedAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, FolderFilterModel? body = default, CancellationToken cancellationToken = default) =>
            Send<EntityModelPaginationResult>("POST", Url($"Search/Folder", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<IReadOnlyList<EntityModel>> Search_GetFolderScopedListAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, FolderFilterModel? body = default, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<EntityModel>>("POST", Url($"Search/Folder/List", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<long> Search_GetFolderScopedCountAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, FolderFilterModel? body = default, CancellationToken cancellationToken = default) =>
            Send<long>("POST", Url($"Search/Folder/Count", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<IReadOnlyList<TagNameModel>> Search_GetEntityTagsAsync(Guid entityKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<IReadOnlyList<TagNameModel>>("GET", Url($"Search/Entities/{Path(entityKey)}/Tags", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Status_VersionAsync(string? x_Version = default, string? api_version = default, CancellationToken cancellationToken = default) =>
            Send<object>("GET", Url($"Status/Version", ("api-version", api_version)), null, [("X-Version", x_Version)], cancellationToken);

        public virtual Task<LabelModel> Tags_PostAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, LabelModel? body = default, CancellationToken cancellationToken = default) =>
            Send<LabelModel>("POST", Url($"Tags", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_BulkDeleteAsync(string x_UiPath_Internal_AccountId, IEnumerable<Guid>? keys = default, TagType? type = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"Tags", ("keys", keys), ("type", type), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<LabelModelPaginationResult> Tags_GetListAsync(string x_UiPath_Internal_AccountId, int? skip = default, int? take = default, string? startsWith = default, TagType? type = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<LabelModelPaginationResult>("GET", Url($"Tags", ("skip", skip), ("take", take), ("startsWith", startsWith), ("type", type), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_PutAsync(Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, LabelModel? body = default, CancellationToken cancellationToken = default) =>
            Send<object>("PUT", Url($"Tags/{Path(key)}", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_DeleteAsync(Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"Tags/{Path(key)}", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<LabelModel> Tags_GetByIdentifierAsync(Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<LabelModel>("GET", Url($"Tags/{Path(key)}", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TagValueModelPaginationResult> Tags_GetValuesListAsync(Guid key, string x_UiPath_Internal_AccountId, int? skip = default, int? take = default, string? startsWith = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<TagValueModelPaginationResult>("GET", Url($"Tags/{Path(key)}/Values", ("skip", skip), ("take", take), ("startsWith", startsWith), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_PostValuesAsync(Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, ValueModel? body = default, CancellationToken cancellationToken = default) =>
            Send<object>("POST", Url($"Tags/{Path(key)}/Values", ("api-version", api_version)), body, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_DeleteValuesAsync(Guid key, string x_UiPath_Internal_AccountId, IEnumerable<Guid>? valueKeys = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"Tags/{Path(key)}/Values", ("valueKeys", valueKeys), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_GetValueReferencesCountAsync(Guid key, Guid valueKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<object>("GET", Url($"Tags/{Path(key)}/Values/{Path(valueKey)}/References", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_GetLabelsReferencesCountAsync(string x_UiPath_Internal_AccountId, IEnumerable<Guid>? keys = default, TagType? type = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<object>("GET", Url($"Tags/References", ("keys", keys), ("type", type), ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_GetLabelReferencesCountAsync(Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<object>("GET", Url($"Tags/{Path(key)}/References", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task Tags_DeleteValues_By_ValueKeyAsync(Guid key, Guid valueKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, CancellationToken cancellationToken = default) =>
            Send<object>("DELETE", Url($"Tags/{Path(key)}/Values/{Path(valueKey)}", ("api-version", api_version)), null, [("X-UiPath-Internal-AccountId", x_UiPath_Internal_AccountId), ("X-Version", x_Version), ("X-UiPath-Internal-TenantId", x_UiPath_Internal_TenantId)], cancellationToken);

        public virtual Task<TenantServiceInstance> TenantInstance_PostAsync(string? x_Version = default, string? api_version = default, TenantCreateModel? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantServiceInstance>("POST", Url($"TenantInstance", ("api-version", api_version)), body, [("X-Version", x_Version)], cancellationToken);

        public virtual Task<TenantServiceInstance> TenantInstance_GetAsync(Guid tenantKey, string? x_Version = default, string? api_version = default, CancellationToken cancellationToken = default) =>
            Send<TenantServiceInstance>("GET", Url($"TenantInstance/{Path(tenantKey)}", ("api-version", api_version)), null, [("X-Version", x_Version)], cancellationToken);

        public virtual Task<TenantServiceInstance> TenantInstance_PatchAsync(Guid tenantKey, string? x_Version = default, string? api_version = default, TenantUpdateModel? body = default, CancellationToken cancellationToken = default) =>
            Send<TenantServiceInstance>("PATCH", Url($"TenantInstance/{Path(tenantKey)}", ("api-version", api_version)), body, [("X-Version", x_Version)], cancellationToken);

        public virtual Task<TenantServiceInstance> TenantInstance_DeleteAsync(Guid tenantKey, string? x_Version = default, string? api_version = default, CancellationToken cancellationToken = default) =>
            Send<TenantServiceInstance>("DELETE", Url($"TenantInstance/{Path(tenantKey)}", ("api-version", api_version)), null, [("X-Version", x_Version)], cancellationToken);
    }
}
