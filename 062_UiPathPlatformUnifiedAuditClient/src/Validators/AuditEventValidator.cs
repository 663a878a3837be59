/*
 * Checks an audit event against the registered event metadata and then against the data
 * annotations on its DTO, throwing InvalidAuditEventException at the first kind of failure. The
 * metadata list joins tenant and organization sources after the metadata is initialized.
 */
using System.ComponentModel.DataAnnotations;

using UiPath.Platform.UnifiedAudit.Client.Api.DTOs;
using UiPath.Platform.UnifiedAudit.Client.Api.Exceptions;
using UiPath.Platform.UnifiedAudit.Common.Core.Events;

namespace UiPath.Platform.UnifiedAudit.Client.Api.Validators;

public static class AuditEventValidator
{
    private static Lazy<List<AuditEventSource>> ValidAuditEventSources =>
        new(InitializeAuditEventSources);

    public static void Validate(AuditEventDto auditEvent)
    {
        ValidateEventSource(auditEvent);

        // Verify the model is valid
        var validationContext = new ValidationContext(auditEvent, null, null);
        var validationResults = new List<ValidationResult>();
        // Passing true checks every validation attribute, not only required ones, and all messages
        // go into one exception.
        if (!Validator.TryValidateObject(auditEvent, validationContext, validationResults, true))
        {
            throw new InvalidAuditEventException(validationResults.Select(x => x.ErrorMessage!));
        }
    }

    /// <summary>
    /// Each level is searched only inside the one matched above it: the source must exist, the
    /// target must belong to that source and the type to that target, so a target valid under
    /// another source is still rejected.
    /// </summary>
    private static void ValidateEventSource(AuditEventDto auditEvent)
    {
        var auditEventSource = ValidAuditEventSources.Value
            .FirstOrDefault(s => s.Name == auditEvent.EventSource)
            ?? throw new InvalidAuditEventException($"Invalid event source {auditEvent.EventSource}.");
        var auditEventTarget = auditEventSource.EventTargets
            .FirstOrDefault(t => t.Name == auditEvent.EventTarget)
            ?? throw new InvalidAuditEventException($"Invalid event target {auditEvent.EventTarget} for event source {auditEvent.EventSource}.");
        var auditEventType = auditEventTarget.EventTypes
            .Select(t => t.Type).FirstOrDefault(t => t == auditEvent.EventType);
        if (auditEventType == null)
        {
            throw new InvalidAuditEventException($"Invalid event type {auditEvent.EventType} for event source {auditEvent.EventSource}.");
        }
    }

    private static List<AuditEventSource> InitializeAuditEventSources()
    {
        global::UiPath.Platform.UnifiedAudit.Common.EventMetadata.EventMetadata.Initialize();
        var sources = new List<AuditEventSource>();
        // Tenant sources are added before organization ones, so when both hold the same name, the
        // lookup by name finds the tenant entry.
        sources.AddRange(global::UiPath.Platform.UnifiedAudit.Common.EventMetadata.EventMetadata.TenantSources.Select(x => x.Value));
        sources.AddRange(global::UiPath.Platform.UnifiedAudit.Common.EventMetadata.EventMetadata.OrgSources.Select(x => x.Value));

        return sources;
    }
}
