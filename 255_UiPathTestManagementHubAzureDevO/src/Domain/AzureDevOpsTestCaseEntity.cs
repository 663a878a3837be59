/*
 * Links an Azure DevOps work item to a Test Management test case and, optionally, to an
 * automation.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Domain
{
    public class AzureDevOpsTestCaseEntity : AzureDevOpsBaseEntity
    {
        [Column("TmTestCaseId")]
        public Guid TmTestCaseId { get; set; }
        
        /// <summary>
        /// Nullable, so a test case can be stored without an automation.
        /// </summary>
        [Column("AutomationId")]
        public Guid? AutomationId { get; set; }

        public override Guid TmEntityId
        {
            get => TmTestCaseId;
            set => TmTestCaseId = value;
        }
    }
}
