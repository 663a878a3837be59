using System;

namespace UiPath.Orchestrator.DataContracts;

/// <summary>
/// The sessions a user may open (stored in Users.AllowedSessions): a robot session, a user
/// session, both or none.
/// </summary>
[Flags]
public enum SessionTypes
{
    None = 0,
    Robot = 1,
    User = 2,
}
