/*
 * Holds the columns shared by records that pair an Azure DevOps work item, by id and revision,
 * with a Test Management entity under one connection, tenant and project. TmEntityId is abstract
 * and unmapped, so each subclass forwards it to its own id column and shared code can read or set
 * the linked id without knowing the subtype.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Domain
{
    public abstract class AzureDevOpsBaseEntity : BaseGuidEntity, ITenantAware
    {
        [NotMapped]
        public abstract Guid TmEntityId { get; set; }

        [Column("ConnectionId")]
        public Guid ConnectionId { get; set; }

        [Column("AzureDevOpsId")]
        public string AzureDevOpsId { get; set; }

        [Column("AzureDevOpsRevision")]
        public string AzureDevOpsRevision { get; set; }

        [Column("TmProjectId")]
        public Guid TmProjectId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [ForeignKey("ConnectionId")]
        public virtual AzureDevOpsConnectionEntity AzureDevOpsConnection { get; set; }
    }
}
