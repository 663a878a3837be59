/*
 * Maps a row of the Defects table. The row links a test management defect in a project to a Jira
 * issue, known by both its numeric JiraId and its JiraKey, under one connection and tenant. It
 * also keeps the synced name and description along with the latest sync status and timestamp, and
 * JiraConnection is reached through the ConnectionId foreign key.
 */
using System;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.Common.Domain;
using System.ComponentModel.DataAnnotations.Schema;


namespace UiPath.TestManagementHub.Jira.Connector.Domain
{
    [Table ("Defects")]
    public class JiraDefectEntity : BaseGuidEntity, ITenantAware
    {
        [Column("ConnectionId")]
        public Guid ConnectionId { get; set; }

        [Column("JiraId")]
        public int JiraId { get; set; }

        [Column("JiraKey")]
        public string JiraKey { get; set; }

        [Column("TmDefectId")]
        public Guid TmDefectId { get; set; }

        [Column("TmProjectId")]
        public Guid TmProjectId { get; set; }

        [Column("SyncStatus")]
        public SyncStatus SyncStatus { get; set; }

        [Column("SyncTimestamp")]
        public DateTime SyncTimestamp { get; set; }

        [Column("Name")]
        public string Name { get; set; }

        [Column("Description")]
        public string Description { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }
        
        [ForeignKey("ConnectionId")]
        public virtual JiraConnectionEntity JiraConnection { get; set; }
    }
}
