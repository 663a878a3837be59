/*
 * Role names for modern folders, split into tenant-level and folder-level arrays. The arrays are
 * static readonly, so the references are fixed but their elements can still be reassigned.
 */
namespace UiPath.Orchestrator.Core.Services.Authorization.Roles;

public static class ModernFoldersRoles
{
    public const string OrchestratorAdministrator = "Orchestrator Administrator";
    public const string FolderAdministrator = "Folder Administrator";
    public const string AutomationUser = "Automation User";
    public const string AllowToBeAutomationUser = "Allow to be Automation User";
    public const string AllowToBeFolderAdministrator = "Allow to be Folder Administrator";

    public static readonly string[] TenantRoles = [OrchestratorAdministrator, AllowToBeAutomationUser, AllowToBeFolderAdministrator];
    public static readonly string[] FolderRoles = [FolderAdministrator, AutomationUser];
}
