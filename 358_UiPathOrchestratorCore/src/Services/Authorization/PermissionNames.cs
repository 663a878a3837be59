/*
 * Holds permission name constants, where each child name is built from its parent plus a dot, so
 * PagesUsers is "Pages.Users".
 */
namespace UiPath.Orchestrator.Core.Services.Authorization;

public static class PermissionNames
{
    public const string Pages = "Pages";
    public const string PagesTenants = Pages + ".Tenants";
    public const string PagesUsers = Pages + ".Users";
}
