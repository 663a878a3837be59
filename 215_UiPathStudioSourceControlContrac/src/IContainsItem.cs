/*
 * Checks whether the provider contains a path, in blocking and asynchronous forms of the same
 * query.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IContainsItem
    {
        bool ContainsItem(string path);

        Task<bool> ContainsItemAsync(string path);
    }
}
