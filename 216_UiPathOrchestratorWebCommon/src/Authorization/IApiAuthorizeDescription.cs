/*
 * Describes an API authorization rule: its permissions, whether all of them are required, and the
 * allowed scopes.
 */
using UiPath.Orchestrator.Resources.Enums;

namespace UiPath.Orchestrator.Web.Common.Authorization;

public interface IApiAuthorizeDescription
{
    string[] Permissions { get; }

    bool RequireAllPermissions { get; set; }

    AllowedScopes Scopes { get; set; }
}
