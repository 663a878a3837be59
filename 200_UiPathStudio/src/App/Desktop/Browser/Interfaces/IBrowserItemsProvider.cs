/*
 * Declares an asynchronous way to get the root FolderItem that a browser's item tree starts from.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Browser.Models;

namespace UiPath.Studio.App.Desktop.Browser.Interfaces
{
    public interface IBrowserItemsProvider
    {
        Task<FolderItem> GetRootFolderAsync();
    }
}
