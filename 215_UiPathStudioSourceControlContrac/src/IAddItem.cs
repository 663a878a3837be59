/*
 * Asynchronously adds the item at the given path to the provider.
 */
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IAddItem
    {
        Task AddItemAsync(string path);
    }
}
