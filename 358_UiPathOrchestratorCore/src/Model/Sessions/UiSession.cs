using Abp.Domain.Entities.Auditing;

namespace UiPath.Orchestrator.Core.Model.Sessions;

/// <summary>
/// A robot's session on a machine.
/// </summary>
public class UiSession : FullAuditedEntity<long>
{
}
