using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>A project item that stands for a file.</summary>
    public interface IFileProjectItem : IProjectItem
    {
    }

    /// <summary>A project item that stands for a folder.</summary>
    public interface IFolderProjectItem : IProjectItem
    {
    }

    /// <summary>A project item that may refuse to be deleted.</summary>
    public interface IQueryCanDelete
    {
        bool CanDelete();
    }

    /// <summary>A project item that may refuse to be renamed.</summary>
    public interface IQueryCanRename
    {
        bool CanRename();
    }

    /// <summary>A project item whose rename dialog shows a text of its own.</summary>
    public interface IRenameInfoText
    {
        string GetRenameInfoText();
    }

    /// <summary>
    /// Told (when registered with the project service) of the project's items that the project tree
    /// renamed or moved (by their old path), of the files it copied in (new path by source path), and
    /// of the items it created and deleted (with their path).
    /// </summary>
    public interface IFileSystemEventsService<T>
    {
        Task OnFileSystemRenamed(IDictionary<string, T> renamedItems);

        Task OnFileSystemCopied(IDictionary<string, string> copiedFiles);

        void OnFileSystemCreated(T item, string path);

        Task OnFileSystemDeleted(T item, string path, bool isFolder);
    }

    public static class FileSystemEventsServiceExtensions
    {
        /// <summary>Tells the listener that a file (not a folder) was deleted.</summary>
        public static Task OnFileSystemDeleted<T>(this IFileSystemEventsService<T> service, T item, string path)
            => service.OnFileSystemDeleted(item, path, false);
    }

    /// <summary>What to open: the file's path, and the document factory to open it with (null: the one that takes it).</summary>
    public class OpenInformation
    {
        public string Path { get; set; }

        public PersistenceOptions FactoryToUse { get; set; }

        /// <summary>How a project is opened (null: the defaults).</summary>
        public Project.ProjectOpenOptions Options { get; set; }
    }
}
