
#nullable enable

namespace UiPath.ResourceBuilder.Clients.ResourceCatalog
{
    [global::System.CodeDom.Compiler.GeneratedCode("NSwag", "14.5.0.0 (NJsonSchema v11.4.0.0 (Newtonsoft.Json v13.0.0.0))")]
    public interface IResourceCatalogClient
    {
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="skip">Gets or sets the skip.</param>
        /// <param name="take">Gets or sets the take.</param>
        /// <param name="entityTypes">Gets or sets the entity types.</param>
        /// <param name="entitySubType">Gets or sets the entity subtypes.</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier. If not provided the tenant will be extracted from the authentication token.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <param name="x_UIPATH_OrganizationUnitId">The organization unit or folder id. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown.</param>
        /// <param name="x_UIPATH_FolderPath">The folder path in raw text. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPATH-FolderPath-Encoded'.</param>
        /// <param name="x_UIPATH_FolderPath_Encoded">The encoded folder path. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPath-FOLDERPATH'.</param>
        /// <param name="x_UIPATH_FolderKey">The folder key</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<EntityModelPaginationResult> Entities_GetAsync(string x_UiPath_Internal_AccountId, int? skip = default, int? take = default, System.Collections.Generic.IEnumerable<string>? entityTypes = default, System.Collections.Generic.IEnumerable<string>? entitySubType = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="entityType">The entity type.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="name">Gets or sets the text.</param>
        /// <param name="skip">Gets or sets the skip.</param>
        /// <param name="take">Gets or sets the take.</param>
        /// <param name="entitySubType">Gets or sets the entity subtypes.</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier. If not provided the tenant will be extracted from the authentication token.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <param name="x_UIPATH_OrganizationUnitId">The organization unit or folder id. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown.</param>
        /// <param name="x_UIPATH_FolderPath">The folder path in raw text. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPATH-FolderPath-Encoded'.</param>
        /// <param name="x_UIPATH_FolderPath_Encoded">The encoded folder path. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPath-FOLDERPATH'.</param>
        /// <param name="x_UIPATH_FolderKey">The folder key</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<EntityModelPaginationResult> Entities_GetByEntityTypeAsync(string entityType, string x_UiPath_Internal_AccountId, string? name = default, int? skip = default, int? take = default, System.Collections.Generic.IEnumerable<string>? entitySubType = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="name">Gets or sets the text.</param>
        /// <param name="skip">Gets or sets the skip.</param>
        /// <param name="take">Gets or sets the take.</param>
        /// <param name="entityTypes">Gets or sets the entity types.</param>
        /// <param name="entitySubType">Gets or sets the entity subtypes.</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier. If not provided the tenant will be extracted from the authentication token.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <param name="x_UIPATH_OrganizationUnitId">The organization unit or folder id. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown.</param>
        /// <param name="x_UIPATH_FolderPath">The folder path in raw text. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPATH-FolderPath-Encoded'.</param>
        /// <param name="x_UIPATH_FolderPath_Encoded">The encoded folder path. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPath-FOLDERPATH'.</param>
        /// <param name="x_UIPATH_FolderKey">The folder key</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<EntityModelPaginationResult> Entities_SearchAsync(string x_UiPath_Internal_AccountId, string? name = default, int? skip = default, int? take = default, System.Collections.Generic.IEnumerable<string>? entityTypes = default, System.Collections.Generic.IEnumerable<string>? entitySubType = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="name">Gets or sets the text.</param>
        /// <param name="pageCursor">Gets or sets the page cursor containing encrypted pagination state. Obtain from: (1) Response's NextPageCursor/PreviousPageCursor properties for subsequent pages, or (2) Request's EncodedPageCursor by sending any cursor to GetFolderEntities_Obsoleted to retrieve path mappings. Leave empty for first page.</param>
        /// <param name="pageSize">Gets or sets the page size. Determines number of folders (and their resources) to return per page.</param>
        /// <param name="entityTypes">Gets or sets the entity types.</param>
        /// <param name="entitySubTypes">Gets or sets the entity subtypes. Must match: entityTypeA→entitySubTypeA1, entityTypeB→entitySubTypeB1+B2, entityTypeC→entitySubTypeC1+C2+C3, etc. Invalid combinations filter out non-matching resources.</param>
        /// <param name="folderTypes">Gets or sets the folder types. Determines which folder types to include in results. They are part of the search request for proper pagination calculation.</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier. If not provided the tenant will be extracted from the authentication token.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<FolderEntityModelCursorPaginationResult> Entities_SearchFolderEntitiesAsync(string x_UiPath_Internal_AccountId, string? name = default, string? pageCursor = default, int? pageSize = default, System.Collections.Generic.IEnumerable<string>? entityTypes = default, System.Collections.Generic.IEnumerable<string>? entitySubTypes = default, System.Collections.Generic.IEnumerable<FolderType>? folderTypes = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="entityKey">Gets or sets the entity key.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<EntityModel>> Entities_GetDependenciesAsync(System.Guid entityKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="entityType">The entity type.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier. If not provided the tenant will be extracted from the authentication token.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <param name="x_UIPATH_OrganizationUnitId">The organization unit or folder id. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown.</param>
        /// <param name="x_UIPATH_FolderPath">The folder path in raw text. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPATH-FolderPath-Encoded'.</param>
        /// <param name="x_UIPATH_FolderPath_Encoded">The encoded folder path. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPath-FOLDERPATH'.</param>
        /// <param name="x_UIPATH_FolderKey">The folder key</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<string>> Entities_GetPermissionsAsync(string entityType, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="entityType">Gets or sets the entity type.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="permissions">Gets or sets the permissions to be checked.
        /// If not provided the check for 'View' permission will be made.
        /// If specified then folders will allowed only if provided list is subset of assigned permissions.</param>
        /// <param name="folderTypes">Gets or sets the folder types. Determines which folder types to include in results.
        /// If not provided all folders will be returned.
        /// Defined values: 0 (Standard), 1 (Personal), 2 (Virtual), 3 (Solution), 4 (DebugSolution). See FolderType enum for full list.</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier. If not provided the tenant will be extracted from the authentication token.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<FolderDto>> Entities_GetFoldersAsync(string entityType, string x_UiPath_Internal_AccountId, System.Collections.Generic.IEnumerable<string>? permissions = default, System.Collections.Generic.IEnumerable<FolderType>? folderTypes = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<EntityModel>> Entities_GetEntitiesByKeysAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Collections.Generic.IEnumerable<System.Guid>? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="folderTypes">Gets or sets the folder types. Determines which folder types to include in results.
        /// If not provided all folders will be returned.
        /// Defined values: 0 (Standard), 1 (Personal), 2 (Virtual), 3 (Solution), 4 (DebugSolution). See FolderType enum for full list.</param>
        /// <param name="skip">Gets or sets the skip.</param>
        /// <param name="take">Gets or sets the take.</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier. If not provided the tenant will be extracted from the authentication token.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <param name="x_UIPATH_OrganizationUnitId">The organization unit or folder id. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown.</param>
        /// <param name="x_UIPATH_FolderPath">The folder path in raw text. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPATH-FolderPath-Encoded'.</param>
        /// <param name="x_UIPATH_FolderPath_Encoded">The encoded folder path. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPath-FOLDERPATH'.</param>
        /// <param name="x_UIPATH_FolderKey">The folder key</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<FolderHierarchyModelPageResultDto> Folders_GetAsync(string x_UiPath_Internal_AccountId, System.Collections.Generic.IEnumerable<FolderType>? folderTypes = default, int? skip = default, int? take = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="name">Gets or sets the text.</param>
        /// <param name="folderTypes">Gets or sets the folder types. Determines which folder types to include in results.
        /// If not provided all folders will be returned.
        /// Defined values: 0 (Standard), 1 (Personal), 2 (Virtual), 3 (Solution), 4 (DebugSolution). See FolderType enum for full list.</param>
        /// <param name="skip">Gets or sets the skip.</param>
        /// <param name="take">Gets or sets the take.</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier. If not provided the tenant will be extracted from the authentication token.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <param name="x_UIPATH_OrganizationUnitId">The organization unit or folder id. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown.</param>
        /// <param name="x_UIPATH_FolderPath">The folder path in raw text. If not provided the tenant scoped resources will be returned. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPATH-FolderPath-Encoded'.</param>
        /// <param name="x_UIPATH_FolderPath_Encoded">The encoded folder path. If the folder does not exist an error will be thrown. Mutually exclusive with 'X-UIPath-FOLDERPATH'.</param>
        /// <param name="x_UIPATH_FolderKey">The folder key</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<FolderHierarchyModelPageResultDto> Folders_SearchAsync(string x_UiPath_Internal_AccountId, string? name = default, System.Collections.Generic.IEnumerable<FolderType>? folderTypes = default, int? skip = default, int? take = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, string? x_UIPATH_OrganizationUnitId = default, string? x_UIPATH_FolderPath = default, string? x_UIPATH_FolderPath_Encoded = default, string? x_UIPATH_FolderKey = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<BatchProcessResponse> Gws_ProcessBatchAsync(string? x_Version = default, string? api_version = default, BatchProcessRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<DataSyncResponse> Maintenance_SyncDataAsync(string? x_Version = default, string? api_version = default, DataSyncRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="mode">A value indicating whether the maintenance is a 'full resync' or an 'optimized incremental'.
        /// Incremental is faster if no structural changes are made to the sources. If no mode is specified, Incremental mode will be used.
        /// Incremental never resynchronizes existing tenants that are already synchronized.</param>
        /// <param name="ignoreMissingSources">Flag to indicate whether or not the data sync should fail when source data is missing. Defaults to false.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<DataSyncResponse> Maintenance_DataSyncAllAsync(DataSyncMode? mode = default, bool? ignoreMissingSources = default, string? x_Version = default, string? api_version = default, System.Collections.Generic.IEnumerable<string>? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="skip">Gets or sets the skip.</param>
        /// <param name="take">Gets or sets the take.</param>
        /// <param name="includeDetails">Flag to indicate whether to include detailed information in the response or not.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<TenantStatusDto>> Maintenance_AllAsync(int? skip = default, int? take = default, bool? includeDetails = default, string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="tenantKey">The identifier of the synced tenant.</param>
        /// <param name="latestOnly">Flag to indicate whether to return the latest sync status or all.</param>
        /// <param name="includeDetails">Flag to indicate whether to include detailed information in the response or not.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<TenantStatusDto>> Maintenance_TenantAsync(System.Guid tenantKey, bool? latestOnly = default, bool? includeDetails = default, string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="tenantSyncStatusId">Specific syncStatusId to return.</param>
        /// <param name="includeDetails">Flag to indicate whether to include detailed information in the response or not.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<TenantStatusDto> Maintenance_StatusAsync(long tenantSyncStatusId, bool? includeDetails = default, string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="correlationId">The correlation identifier of the maintenance to check.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<DataSyncProgress> Maintenance_SyncDataProgressAsync(System.Guid correlationId, string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<Feed>> Maintenance_RegistryAsync(string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task MessageBus_ReceiveMessageAsync(string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="tenantKey">Gets or sets the tenant key.</param>
        /// <param name="role">The role of the tenant.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Created</returns>
        /// <exception cref="ResourceCatalogClientException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantMigrationCompatibilityResponse> Migration_GetCompatibilityReportAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ResourceCatalogClientException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantMigrationDataMoveResponse> Migration_PerformPreMaintenanceDataMoveAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationDataMoveRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ResourceCatalogClientException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantMigrationDataMoveResponse> Migration_PerformDataMoveAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationDataMoveRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ResourceCatalogClientException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantMigrationResponse> Migration_SetTenantMaintenanceModeAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ResourceCatalogClientException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantMigrationResponse> Migration_FinalizeMigrationAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ResourceCatalogClientException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantMigrationResponse> Migration_RollbackMigrationAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationDataMoveRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <returns>OK</returns>
        /// <exception cref="ResourceCatalogClientException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantMigrationResponse> Migration_CleanupMigrationAsync(string tenantKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TenantMigrationDataMoveRequest? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="tenantKey">The tenant key.</param>
        /// <param name="role">The role of the tenant.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>OK</returns>
        /// <exception cref="ResourceCatalogClientException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<TenantMigrationPropertiesResponse> Migration_GetMigrationPropertiesAsync(string tenantKey, TenantMigrationRole role, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<TagNameModelPaginationResult> Search_GetTagsAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TagFilterModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<TagValueModelPaginationResult> Search_GetTagValuesAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, TagValueFilterModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<EntityModelPaginationResult> Search_GetTenantScopedAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, GlobalFilterModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<EntityModel>> Search_GetTenantScopedListAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, GlobalFilterModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<long> Search_GetTenantScopedCountAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, GlobalFilterModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<EntityModelPaginationResult> Search_GetFolderScopedAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, FolderFilterModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<EntityModel>> Search_GetFolderScopedListAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, FolderFilterModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<long> Search_GetFolderScopedCountAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, FolderFilterModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="entityKey">Gets or sets the entity key.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<System.Collections.Generic.IReadOnlyList<TagNameModel>> Search_GetEntityTagsAsync(System.Guid entityKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Status_VersionAsync(string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<LabelModel> Tags_PostAsync(string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, LabelModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_BulkDeleteAsync(string x_UiPath_Internal_AccountId, System.Collections.Generic.IEnumerable<System.Guid>? keys = default, TagType? type = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="skip">Gets or sets the skip.</param>
        /// <param name="take">Gets or sets the take.</param>
        /// <param name="startsWith">Gets or sets the text to filter tags by.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<LabelModelPaginationResult> Tags_GetListAsync(string x_UiPath_Internal_AccountId, int? skip = default, int? take = default, string? startsWith = default, TagType? type = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">Gets or sets the identifier.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_PutAsync(System.Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, LabelModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">Gets or sets the identifier.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_DeleteAsync(System.Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">The identifier of the tag.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<LabelModel> Tags_GetByIdentifierAsync(System.Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">Gets or sets the identifier.</param>
        /// <param name="skip">Gets or sets the skip.</param>
        /// <param name="take">Gets or sets the take.</param>
        /// <param name="startsWith">Gets or sets the text to filter tags by.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<TagValueModelPaginationResult> Tags_GetValuesListAsync(System.Guid key, string x_UiPath_Internal_AccountId, int? skip = default, int? take = default, string? startsWith = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">Gets or sets the identifier.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_PostValuesAsync(System.Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, ValueModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">Gets or sets the identifier.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_DeleteValuesAsync(System.Guid key, string x_UiPath_Internal_AccountId, System.Collections.Generic.IEnumerable<System.Guid>? valueKeys = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">Gets or sets the identifier.</param>
        /// <param name="valueKey">The identifier of a value.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_GetValueReferencesCountAsync(System.Guid key, System.Guid valueKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_GetLabelsReferencesCountAsync(string x_UiPath_Internal_AccountId, System.Collections.Generic.IEnumerable<System.Guid>? keys = default, TagType? type = default, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">The identifier of the tag.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_GetLabelReferencesCountAsync(System.Guid key, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="key">Gets or sets the identifier.</param>
        /// <param name="valueKey">The identifier of a value.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <param name="x_UiPath_Internal_TenantId">The tenant identifier.</param>
        /// <param name="x_UiPath_Internal_AccountId">The account logical name or guid.</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task Tags_DeleteValues_By_ValueKeyAsync(System.Guid key, System.Guid valueKey, string x_UiPath_Internal_AccountId, string? x_Version = default, string? api_version = default, string? x_UiPath_Internal_TenantId = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<TenantServiceInstance> TenantInstance_PostAsync(string? x_Version = default, string? api_version = default, TenantCreateModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="tenantKey">The identifier of the tenant.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<TenantServiceInstance> TenantInstance_GetAsync(System.Guid tenantKey, string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="tenantKey">The identifier of the tenant</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<TenantServiceInstance> TenantInstance_PatchAsync(System.Guid tenantKey, string? x_Version = default, string? api_version = default, TenantUpdateModel? body = default, System.Threading.CancellationToken cancellationToken = default);

        /// <param name="tenantKey">The identifier of the tenant.</param>
        /// <param name="x_Version">Api version for this operation.</param>
        /// <param name="api_version">Api Version</param>
        /// <returns>Success</returns>
        System.Threading.Tasks.Task<TenantServiceInstance> TenantInstance_DeleteAsync(System.Guid tenantKey, string? x_Version = default, string? api_version = default, System.Threading.CancellationToken cancellationToken = default);

    }
}
