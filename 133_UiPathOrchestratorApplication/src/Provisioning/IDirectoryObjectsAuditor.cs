using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.Folders;

namespace UiPath.Orchestrator.Application.Provisioning
{
    /// <summary>
    /// Records what directory provisioning did, as audit records of the directory objects.
    /// </summary>
    public interface IDirectoryObjectsAuditor
    {
        /// <summary>
        /// A directory user was made a user of the tenant through its groups.
        /// </summary>
        Task UserProvisionedAsync(UserDto userDto, IEnumerable<UiUser> groups);

        /// <summary>
        /// A user made by hand under the name localName became the directory user.
        /// </summary>
        Task UserMappedAsync(UserDto userDto, string localName);

        /// <summary>
        /// The user was given its personal workspace.
        /// </summary>
        Task PersonalWorkspaceSynchronizedAsync(UserDto userDto, UiOrganizationUnit workspace);
    }
}
