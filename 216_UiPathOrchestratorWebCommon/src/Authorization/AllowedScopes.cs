using System;

namespace UiPath.Orchestrator.Web.Common.Authorization;

/// <summary>
/// Who may call an API, and where the permissions it demands are held.
/// </summary>
[Flags]
public enum AllowedScopes
{
    None = 0,
    User = 1,
    Robot = 2,
    TenantAdministrator = 4,
    OrganizationAdministrator = 8,

    /// <summary>The permissions may be held in a folder.</summary>
    Folder = 16,

    /// <summary>The permissions must be held tenant-wide.</summary>
    PlatformScope = 32,

    Orchestrator = Folder | PlatformScope,
    All = User | Robot | TenantAdministrator | OrganizationAdministrator | Folder | PlatformScope,
}
