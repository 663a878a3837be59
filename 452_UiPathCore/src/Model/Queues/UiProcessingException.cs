/*
 * Entity in the ProcessingExceptions table that queue items point to through
 * ProcessingExceptionId, holding a reason, details, a ProcessingExceptionType and an optional
 * image file path, scoped by tenant and organization unit.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Organizations;
using UiPath.Core.Model.Queues.Enums;

namespace UiPath.Core.Model.Queues
{
    [Table("ProcessingExceptions")]
    public class UiProcessingException : AuditedEntity<long>, IMustHaveTenant, IMustHaveOrganizationUnit
    {
        public int TenantId { get; set; }

        public long OrganizationUnitId { get; set; }

        public string Reason { get; set; }

        public string Details { get; set; }

        public ProcessingExceptionType Type { get; set; }

        public string AssociatedImageFilePath { get; set; }
    }
}
