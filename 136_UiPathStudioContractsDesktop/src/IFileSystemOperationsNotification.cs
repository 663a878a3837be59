using System.IO.Abstractions;

namespace UiPath.Studio.Contracts.Desktop
{
  /// <summary>
  /// Notifies of changes to file system movement operations provided by the host.
  /// </summary>
  public interface IFileSystemOperationsNotification
  {
    /// <summary>
    /// Occurs when a file system item is moved, with its <c>from</c> and <c>to</c> paths.
    /// </summary>
    event System.EventHandler<(FileSystemInfoBase from, FileSystemInfoBase to)> OnFileSystemItemMoved;

    /// <summary>
    /// If new <see cref="IFileSystemOperations"/> instances become available, raise this event.
    /// </summary>
    event System.EventHandler OnFileSystemOperationsChanged;
  }
}
