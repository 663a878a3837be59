using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Repositories;
using UiPath.Orchestrator.Application.Users.Dto;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Model.Folders;

namespace UiPath.Orchestrator.Application.Services
{
    /// <summary>
    /// The personal workspaces of users: a folder that the user owns.
    /// </summary>
    public interface IPersonalWorkspaceService
    {
        /// <summary>
        /// Gives an active user who may have a personal workspace one, when it has none yet;
        /// answers the new workspace, or null when nothing was made.
        /// </summary>
        Task<UiOrganizationUnit> SynchronizePersonalWorkspaceAsync(UserDto userDto);
    }

    public class PersonalWorkspaceService : UiPathAppServiceBase, IPersonalWorkspaceService
    {
        private readonly IRepository<UiOrganizationUnit, long> _folders;

        public PersonalWorkspaceService(IRepository<UiOrganizationUnit, long> folders)
        {
            _folders = folders;
        }

        public async Task<UiOrganizationUnit> SynchronizePersonalWorkspaceAsync(UserDto userDto)
        {
            if (!userDto.IsActive || !userDto.MayHavePersonalWorkspace
                || await _folders.GetAll().Where(f => f.OwnerId == userDto.Id).FirstOrDefaultAsync() != null)
            {
                return null;
            }

            var name = $"{userDto.UserName}'s workspace";
            var workspace = new UiOrganizationUnit { Key = System.Guid.NewGuid(), DisplayName = name, FullyQualifiedName = name, OwnerId = userDto.Id, TenantId = AbpSession.TenantId };
            workspace.Id = await _folders.InsertAndGetIdAsync(workspace);
            return workspace;
        }
    }
}
