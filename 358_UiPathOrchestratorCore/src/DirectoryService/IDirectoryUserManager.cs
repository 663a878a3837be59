using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.DirectoryService
{
    /// <summary>
    /// Maps a directory's users and groups onto the orchestrator's users.
    /// </summary>
    public interface IDirectoryUserManager
    {
        IDirectoryClient Client { get; }

        IDirectoryProtocol Protocol { get; }

        Task ImportGroupAsync(string domain, string group, IEnumerable<string> roles, IEnumerable<long> organizationUnitIds);

        Task DecorateUserAsync(UiUser user, string domain, string name, UserType type);

        Task<UiUser> GetUserAsync(string domain, string name);

        Task<IEnumerable<UiUser>> GetGroupsByUserIdentifierAsync(string domain, string identifier);

        Task<IEnumerable<UiUser>> GetGroupsByUserNameAsync(string domain, string name);

        Task ConvertToDirectoryUserAsync(UiUser user, string loginName);
    }
}
