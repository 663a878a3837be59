/*
 * Links an Azure DevOps work item to a Test Management requirement, stored in the Requirements
 * table.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Domain
{
    [Table("Requirements")]
    public class AzureDevOpsRequirementEntity : AzureDevOpsBaseEntity
    {
        [Column("TmRequirementId")]
        public Guid TmRequirementId { get; set; }
        
        /// <summary>
        /// Reads and writes TmRequirementId, so the base's unmapped id lands in that column.
        /// </summary>
        public override Guid TmEntityId
        {
            get => TmRequirementId;
            set => TmRequirementId = value;
        }
    }
}
