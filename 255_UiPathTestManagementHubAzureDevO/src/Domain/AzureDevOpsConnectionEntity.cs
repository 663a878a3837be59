/*
 * Stores one Azure DevOps connection per row of the Connections table. Each row holds the server
 * URL, access token, project name, defect type, token, and the Test Management project and tenant.
 * The link entities reference a row through their ConnectionId.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Connectors.ConnectorContract.BaseServices;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Domain
{
    [Table("Connections")]
    public class AzureDevOpsConnectionEntity : BaseGuidEntity, IConnectionEntity, ITenantAware, IConnectorProjectAware
    {
        [Column("DefectType")]
        public string DefectType { get; set; }

        [Column("ServerUrl")]
        public string ServerUrl { get; set; }

        [Column("PersonalAccessToken")]
        public string PersonalAccessToken { get; set; }

        [Column("ProjectName")]
        public string ProjectName { get; set; }

        [Column("TmProjectId")]
        public Guid TmProjectId { get; set; }

        [Column("Token")]
        public string Token { get; set; }

        /// <summary>
        /// The explicit implementation exposes the inherited Id through IConnectionEntity.
        /// </summary>
        Guid IConnectionEntity.Id => Id;

        [Column("TenantId")]
        public Guid TenantId { get; set; }
    }
}
