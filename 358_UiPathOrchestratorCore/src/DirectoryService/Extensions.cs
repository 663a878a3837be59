using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.Core.DirectoryService
{
    public static class Extensions
    {
        public static string GetUserName(this IDirectoryProtocol protocol, DirectoryObjectDto directoryObject) =>
            protocol.GetUserName(directoryObject.Domain, directoryObject.IdentityName);

        /// <summary>
        /// Get a list of orchestrator groups by specifying a domain user name. Useful when there is no SID.
        /// </summary>
        /// <param name="loginName">The login name looks like "domain\username".</param>
        public static async Task<IEnumerable<UiUser>> GetGroupsByLoginNameAsync(this IDirectoryUserManager manager, string loginName)
        {
            var (domain, name) = manager.Protocol.ParseLoginName(loginName);
            return await manager.GetGroupsByUserNameAsync(domain, name);
        }

        /// <summary>
        /// Get the directory identifier (Windows key) for this user.
        /// </summary>
        /// <param name="user">The orchestrator user</param>
        /// <exception cref="System.ArgumentException">Thrown if this user is a directory group but does not have a SID.</exception>
        public static string GetDirectoryIdentifier(this UiUser user)
        {
            // Directory users fall back to the Key GUID when no Windows login exists; groups must
            // have a group login; other types may return null.
            return user.Type switch
            {
                UserType.DirectoryUser => user.Logins.FirstOrDefault(x => x.LoginProvider == "Windows")?.ProviderKey ?? user.Key.ToString("D"),
                UserType.Group => user.Logins.FirstOrDefault(x => x.LoginProvider == DirectoryUserManager.GroupIdentityProviderName)?.ProviderKey
                                   ?? throw new System.ArgumentException("The group does not have a Windows SID."),
                _ => user.Logins.FirstOrDefault(x => x.LoginProvider == "Windows")?.ProviderKey,
            };
        }
    }
}
