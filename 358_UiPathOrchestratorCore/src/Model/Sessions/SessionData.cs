namespace UiPath.Orchestrator.Core.Model.Sessions;

/// <summary>
/// The state of a robot's session, as the webhooks report it.
/// </summary>
public class SessionData
{
}
