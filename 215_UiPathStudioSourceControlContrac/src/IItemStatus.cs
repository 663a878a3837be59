/*
 * Looks up a path's status, which is nullable. The refreshCache flag asks for the cached result to
 * be refreshed.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IItemStatus
    {
        Status? GetItemStatus(string path, bool refreshCache = false);

        Task<Status?> GetItemStatusAsync(string path, bool refreshCache = false);
    }
}
