/*
 * Maps the DefectRequirements join table, linking one defect row to one requirement id under a
 * connection and tenant. Unlike the other entities it declares its own Id rather than inheriting
 * one, and DefectId and ConnectionId are foreign keys to the defect and connection entities.
 */
using System;
using UiPath.TestManagementHub.Common.Domain;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.Jira.Connector.Domain
{
    [Table ("DefectRequirements")]
    public class JiraDefectRequirementEntity : ITenantAware
    {
        [Column("Id")]
        public Guid Id { get; set; }

        [Column("DefectId")]
        public Guid DefectId { get; set; }

        [Column("ConnectionId")]
        public Guid ConnectionId { get; set; }

        [Column("RequirementId")]
        public Guid RequirementId { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [ForeignKey("ConnectionId")]
        public virtual JiraConnectionEntity JiraConnection { get; set; }

        [ForeignKey("DefectId")]
        public virtual JiraDefectEntity JiraDefect { get; set; }
    }
}
