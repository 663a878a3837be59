/*
 * Declares the contract for storing one audit event under a given organization.
 */
using System;
using System.Threading.Tasks;
using UiPath.Platform.Audit.Client.Dtos;

namespace UiPath.Platform.Audit.Client.Interfaces
{
    public interface IAuditIngestionService
    {
        Task IngestAuditEventAsync(Guid organizationId, AuditEventDto auditEventDto);
    }
}
