using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.ImpactAnalysis.Abstractions.Events;

/// <summary>
/// Adds no members; carries only what EventBase defines.
/// </summary>
public class SapChangeImpactPayload :EventBase
{
}
