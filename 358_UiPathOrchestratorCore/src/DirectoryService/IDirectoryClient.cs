using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.DirectoryService
{
    /// <summary>
    /// Reads users, groups and domains of a directory; a lookup that finds nothing gives null (or
    /// an empty list).
    /// </summary>
    public interface IDirectoryClient
    {
        Task<IReadOnlyList<DomainDto>> GetDomainsAsync();

        Task<DirectoryUserDto> GetUserByIdentifierAsync(string domain, string identifier);

        Task<DirectoryUserDto> GetUserByNameAsync(string domain, string name);

        Task<DirectoryGroupDto> GetGroupByIdentifierAsync(string domain, string identifier);

        Task<DirectoryGroupDto> GetGroupByNameAsync(string domain, string name);

        Task<IReadOnlyList<DirectoryGroupDto>> GetGroupsByUserIdentifierAsync(string domain, string identifier);

        Task<IReadOnlyList<DirectoryGroupDto>> GetGroupsByUserNameAsync(string domain, string name);

        Task<IReadOnlyList<DirectoryUserDto>> GetUsersByGroupAsync(string domain, string name);

        Task<IReadOnlyList<DirectoryObjectDto>> SearchAsync(string domainName, string input, SearchContext context);
    }
}
