/*
 * Asynchronous calls to the Sisense server. They cover looking up, creating, editing and deleting
 * users and managing their group membership, fetching the SSO shared secret, and creating groups
 * in bulk. They also cover elasticube and dataset work: listing cubes and datasets, adding
 * datasets, reading connections, live schemas and build logs, and starting builds. Ids travel
 * between calls as strings. For example, the user id from GetUserIdAsync is what EditUserAsync,
 * DeleteUserAsync and the group-membership methods take.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Requests;
using UiPath.Orchestrator.Analytics.Core.Model.SiSense.Responses;

namespace UiPath.Orchestrator.Analytics.Core.Interfaces
{
    public interface ISiSenseClient
    {
        #region User methods

        Task<string> GetUserIdAsync(string sisenseUserEmail);

        Task<string> GetGroupIdAsync(string sisenseGroupName);

        Task EditUserAsync(string sisenseUserId, string sisenseUserEmail, bool hasAnalyticsEditPermission, string cultureName);

        Task<string> CreateUserAsync(string sisenseUserEmail, bool hasAnalyticsEditPermission, string cultureName);

        Task DeleteUserAsync(string sisenseUserId);

        Task<string[]> GetUserGroups(string sisenseUserId);

        /// <summary>
        /// Like AddUserToGroup, this takes the group id first and the user id second.
        /// </summary>
        Task DeleteUserFromGroup(string groupId, string sisenceUserId);

        Task AddUserToGroup(string sisenseGroupId, string sisenseUserId);

        #endregion

        #region SSO

        Task<string> GetSSOSharedSecretAsync();

        #endregion

        #region Groups methods

        /// <summary>
        /// Creates a number of groups with the passed permission in one request.
        /// </summary>
        /// <param name="namePermissionMap">A (group name, edit group permissions boolean) dictionary.</param>
        Task<CreateGroupResponse[]> CreateGroupsBulkAsync(Dictionary<string, string> namePermissionMap);

        #endregion

        #region Elasticube Methods

        /// <summary>
        /// The table service returns items of this response type, and the table creation job reads
        /// their Server, Title and Oid.
        /// </summary>
        Task<GetElasticubesResponse[]> GetElasticubesAsync();

        Task<GetDatasetsResponse[]> GetDatasetsAsync();

        Task<string> AddDatasetToElasticubeAsync(AddDatasetToElasticubeRequest addDatasetRequest);

        Task<DatasetConnection> GetConnectionById(string connectionId);

        Task<ConnectionSchemaResponse> GetLiveConnectionSchemaAsync(string provider, string table, string schema, TableSchemaDetailsConnection connection);

        /// <summary>
        /// The table creation job calls this only after the ISiSenseManager waits have succeeded
        /// for the cube and its server.
        /// </summary>
        Task BuildElasticubeAsync(string elasticubeOid);

        Task<string> GetDatasetIdByFullName(string fullName);

        /// <summary>
        /// Takes the owning cube's Oid together with the table's Oid, so a table is always
        /// addressed within its elasticube.
        /// </summary>
        Task SetTableBuildBehaviorAsync(string elasticubeOid, string tableOid, TableBuildBehavior buildBehavior);

        Task<Elasticube> GetElasticubeByOidAsync(string elasticubeOid);

        Task<GetTablesForDatasetResponse[]> GetTablesForDatasetAsync(string datasetId);

        Task<GetDataSourceResponse[]> GetDataSourceAsync(string serverName);

        Task<GetBuildLogResponse[]> GetBuildLogAsync(string elasticubeOid);

        #endregion
    }
}
