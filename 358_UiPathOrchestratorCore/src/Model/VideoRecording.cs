/*
 * Links a job key to an organization unit and tenant by id.
 */
using System;

namespace UiPath.Orchestrator.Core.Model;

public class VideoRecording
{
    public long Id { get; set; }
    public Guid JobKey { get; set; }
    public long OrganizationUnitId { get; set; }
    public int TenantId { get; set; }
}
