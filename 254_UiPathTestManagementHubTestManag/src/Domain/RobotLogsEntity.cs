/*
 * Maps one robot log line to the RobotLogs table. Each row holds a level, timestamp, process name,
 * robot name, Windows identity and message. It is tied through TestCaseLogId to the test case log
 * it belongs to and carries its tenant id.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Domain
{
    [Table("RobotLogs")]
    public class RobotLogsEntity : BaseGuidEntity, ITenantAware
    {
        [Column("TestCaseLogId")]
        public Guid TestCaseLogId { get; set; }

        [Column("Level")]
        public RobotLogLevel Level { get; set; }

        [Column("Timestamp")]
        public DateTime Timestamp { get; set; }

        [Column("ProcessName")]
        public string ProcessName { get; set; }

        [Column("RobotName")]
        public string RobotName { get; set; }

        [Column("WindowsIdentity")]
        public string WindowsIdentity { get; set; }

        [Column("Message")]
        public string Message { get; set; }

        [Column("TenantId")]
        public Guid TenantId { get; set; }

        /// <summary>
        /// The ForeignKey attribute names TestCaseLogId, so this navigation and the scalar id above
        /// share one column instead of EF adding its own.
        /// </summary>
        [ForeignKey("TestCaseLogId")]
        public virtual TestCaseLogEntity TestCaseLog { get; set; }
    }
}
