/*
 * Maps a manual override of a test case log's result: the log id, the result it sets, a reason,
 * the tenant and project, and who last updated it and when. It has no Table attribute, so EF
 * derives the table name by convention.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    public class TestCaseLogResultOverrideEntity : BaseGuidEntity, ITenantAware, IProjectAware, IModificationTracking
    {
        [Column("TestCaseLogId")]
        public Guid TestCaseLogId { get; set; }

        [Column("CurrentResult")]
        public Result CurrentResult { get; set; }

        [Column("Reason")]
        public string Reason { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("ProjectId")]
        public Guid ProjectId { get; set; }

        [Column("Updated")]
        public DateTime Updated { get; set; }

        [Column("UpdatedBy")]
        public Guid? UpdatedBy { get; set; }
    }
}
