using Abp.Authorization.Users;

namespace UiPath.Orchestrator.Core.Model.Authorization.Folders
{
    /// <summary>
    /// A user's membership of a folder, with the role the user holds there (none in a classic
    /// folder).
    /// </summary>
    public class UiUserOrganizationUnitRole : UserOrganizationUnit
    {
        public int? RoleId { get; set; }
    }
}
