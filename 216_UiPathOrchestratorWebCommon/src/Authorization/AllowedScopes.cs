using System;

namespace UiPath.Orchestrator.Web.Common.Authorization;

/// <summary>
/// The kinds of callers an API authorization attribute lets in.
/// </summary>
[Flags]
public enum AllowedScopes
{
    None = 0,
    User = 1,
    Robot = 2,
}
