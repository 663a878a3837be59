/*
 * Role name constants grouped by scope. Host.Admin and Tenants.Admin share the value
 * "Administrator". Roles lists seven names as literals, including names not declared in this
 * class, and omits Robot. It must be edited separately from the constants.
 */
namespace  UiPath.Orchestrator.Core.Services.Authorization.Roles;

public static class StaticRoleNames
{
    public static class Host
    {
        public const string Admin = "Administrator";
    }

    public static class Tenants
    {
        public const string Admin = "Administrator";
        public const string AllowToBeFolderAdministrator = "Allow to be Folder Administrator";
        public const string OrchestratorAdministrator = "Orchestrator Administrator";
        public const string Robot = "Robot";
        public const string PersonalWorkspaceAdministrator = "Personal Workspace Administrator";
    }

    public static readonly string[] Roles = ["Administrator", "Personal Workspace Administrator", "Allow to be Automation User", "Allow to be Folder Administrator", "Folder Administrator", "Automation User", "Orchestrator Administrator"];
}
