/*
 * Deletes a file or a directory, given as a file-system abstraction, in synchronous or
 * asynchronous form.
 */
using System.IO.Abstractions;
using System.Threading.Tasks;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IDeleteItem
    {
        void DeleteItem(FileSystemInfoBase path);

        Task DeleteItemAsync(FileSystemInfoBase path);
    }
}
