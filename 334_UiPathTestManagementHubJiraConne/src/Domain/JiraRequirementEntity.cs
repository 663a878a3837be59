/*
 * Maps a Requirements table row that pairs a test management requirement in a project with a Jira
 * issue's numeric id and key. Each row is scoped to one connection and tenant, and JiraConnection
 * is resolved through ConnectionId.
 */
using System;
using UiPath.TestManagementHub.Common.Domain;
using System.ComponentModel.DataAnnotations.Schema;


namespace UiPath.TestManagementHub.Jira.Connector.Domain
{
    [Table ("Requirements")]
    public class JiraRequirementEntity : BaseGuidEntity, ITenantAware
    {
        [Column("ConnectionId")]
        public Guid ConnectionId { get; set; }

        [Column("JiraId")]
        public int JiraId { get; set; }

        [Column("JiraKey")]
        public string JiraKey { get; set; }

        [Column("TmRequirementId")]
        public Guid TmRequirementId { get; set; }

        [Column("TmProjectId")]
        public Guid TmProjectId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [ForeignKey("ConnectionId")]
        public virtual JiraConnectionEntity JiraConnection { get; set; }
    }
}
