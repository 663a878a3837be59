/*
 * Moves an item from an old file-system location to a new one, in blocking and asynchronous forms.
 */
using System.IO.Abstractions;
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IMoveItem
    {
        void MoveItem(FileSystemInfoBase oldPath, FileSystemInfoBase newPath);

        Task MoveItemAsync(FileSystemInfoBase oldPath, FileSystemInfoBase newPath);
    }
}
