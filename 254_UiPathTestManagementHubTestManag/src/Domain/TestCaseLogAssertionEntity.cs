/*
 * Maps one assertion recorded against a test case log to TestCaseLogAssertions, with its message,
 * payload, success flag, attachment flag and optional timestamp. It is keyed to the log by
 * TestCaseLogId and carries the tenant id.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("TestCaseLogAssertions")]
    public class TestCaseLogAssertionEntity : BaseGuidEntity, ITenantAware
    {
        [Column("TenantId")]
        public Guid TenantId { get; set; }

        [Column("TestCaseLogId")]
        public Guid TestCaseLogId { get; set; }

        [Column("Message")]
        public string Message { get; set; }

        [Column("Payload")]
        public string Payload { get; set; }

        [Column("Succeeded")]
        public bool Succeeded { get; set; }

        [Column("HasAttachment")]
        public bool HasAttachment { get; set; }

        [Column("Timestamp")]
        public DateTime? Timestamp { get; set; }

        /// <summary>
        /// This navigation shares the TestCaseLogId column with the scalar property above.
        /// </summary>
        [ForeignKey("TestCaseLogId")]
        public virtual TestCaseLogEntity TestCaseLog { get; set; }
    }
}
