using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Organizations;
using System;
using UiPath.Core.Enums;

namespace UiPath.Core.Model
{
    /// <summary>
    /// Derives from plain Entity&lt;long&gt;, so rows have no audit or soft-delete columns, unlike
    /// most entities here.
    /// </summary>
    [Table("Logs")]
    public class UiLog : Entity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public long OrganizationUnitId { get; set; }

        public int TenantId { get; set; }

        public DateTime TimeStamp { get; set; }

        public LogLevel Level { get; set; }

        public string WindowsIdentity { get; set; }

        public string ProcessName { get; set; }

        /// <summary>
        /// Nullable, so a log line need not belong to a job.
        /// </summary>
        public Guid? JobKey { get; set; }

        public string RobotName { get; set; }

        public string Message { get; set; }

        public string RawMessage { get; set; }
    }
}
