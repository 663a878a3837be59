using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;

namespace UiPath.Studio.Contracts.Desktop
{
  public class BeginAccessArgs : IBeginAccessArgs
  {
    public BeginAccessArgs(FileSystemInfoBase path, AccessMode? desiredAccess = null)
    {
      // A null path fails here rather than on the next line, which reads its name.
      Path = path ?? throw new System.ArgumentNullException(nameof(path));
      DesiredAccess = desiredAccess;
      // Display names start as the item's short and full names and may be replaced afterwards.
      DisplayName = path.Name;
      FullDisplayName = path.FullName;
    }

    public AccessMode? DesiredAccess { get; set; }
    public string DisplayName { get; set; }
    /// <summary>
    /// Left null unless set, which IsExcluded treats as excluding nothing.
    /// </summary>
    public ISet<string> ExcludedChildren { get; set; }
    public string FullDisplayName { get; set; }
    public FileSystemInfoBase Path { get; }
  }

  public class BeginAccessEventArgs : System.EventArgs
  {
    public BeginAccessEventArgs(FileSystemInfoBase item, BeginAccessResult result)
    {
      Result = result;
      Item = item;
    }

    public FileSystemInfoBase Item { get; }
    public BeginAccessResult Result { get; }
  }

  public class BeginAccessResult : IBeginAccessResult
  {
    public AccessMode? AccessMode { get; set; }
    public bool IsCanceled { get; set; }
    public bool IsFileModified { get; set; }

    public void Cancel()
    {
      // Clearing the mode along with the flag means a canceled result never reports granted
      // access.
      IsCanceled = true;
      AccessMode = null;
    }
  }

  // Summary:
  //     Represents an object capable of dialog result.
  public interface IDialogResult
  {
    //
    // Summary:
    //     Gets a value that indicates whether the object's dialog is modal and whether the user
    //     accepted the dialog box.
    //
    // Returns:
    //     True if the is modal and the user accepted the dialog box; False if the dialog
    //     is modal and the user canceled the dialog box; and null if the object is not modal.
    bool? DialogResult { get; }
  }
  public class EndAccessArgs : IEndAccessArgs
  {
    public EndAccessArgs(FileSystemInfoBase path)
    {
      Path = path;
    }

    public AccessMode? AccessMode { get; set; }
    public string Description { get; set; }
    public FileSystemInfoBase Path { get; }
    /// <summary>
    /// Status refresh is on unless a caller turns it off.
    /// </summary>
    public bool RefreshStatus { get; set; } = true;
  }


  /// <summary>
  /// Extension methods for BeginAccessArgs
  /// </summary>
  public static class BeginAccessArgsExtensions
  {
    public static bool IsExcluded(this IBeginAccessArgs args, string path)
    {
      // A null set means no exclusions, so every path is included.
      if (args.ExcludedChildren == null)
        return false;
      // A path is excluded when it equals an excluded child or lies beneath one, so excluding a
      // folder also excludes everything inside it.
      return args.ExcludedChildren.Any(c => c.IsPathBaseOf(path) || c.IsPathEqual(path));
    }
  }

  /// <summary>
  /// Access mode for file system operations.
  /// </summary>
  public enum AccessMode
  {
    ReadWrite,
    ReadOnly,
    /// <summary>Access to delete the item (asked before an object's files are removed).</summary>
    Delete,
    Write = ReadWrite,
    Read = ReadOnly,
    FullAccess = ReadWrite,
    Edit = ReadWrite,
    ReadOnlyAccess = ReadOnly
  }

  /// <summary>
  /// Arguments for the <see cref="IFileSystemOperations.BeginAccessAsync(IBeginAccessArgs)" /> method.
  /// </summary>
  public interface IBeginAccessArgs
  {
    /// <summary>
    /// Null means no particular access mode was requested.
    /// </summary>
    AccessMode? DesiredAccess { get; }
    string DisplayName { get; set; }
    ISet<string> ExcludedChildren { get; }
    string FullDisplayName { get; set; }
    FileSystemInfoBase Path { get; }
  }

  /// <summary>
  /// The result of calling <see cref="IFileSystemOperations.BeginAccessAsync(IBeginAccessArgs)" />.
  /// </summary>
  public interface IBeginAccessResult
  {
    /// <summary>
    /// Null when no access was granted, as after a cancel.
    /// </summary>
    AccessMode? AccessMode { get; }
    bool IsCanceled { get; }
    bool IsFileModified { get; }
  }

  public interface IEndAccessArgs
  {
    AccessMode? AccessMode { get; }
    string Description { get; }
    FileSystemInfoBase Path { get; }
    bool RefreshStatus { get; }
  }

  public interface IFileSystemAccessNotification : IFileSystemOperations
  {
    /// <summary>
    /// Raised when access to a file or directory is granted.
    /// </summary>
    event System.EventHandler<BeginAccessEventArgs> OnBeginAccess;

    /// <summary>
    /// Raised when file or directory access is relinquished.
    /// </summary>
    event System.EventHandler<FileSystemInfoBase> OnEndAccess;
  }

  /// <summary>
  /// Provides file system function notification services.
  /// </summary>
  public interface IFileSystemOperations
  {
    /// <summary>
    /// Requests permission to perform given file system actions.
    /// </summary>
    /// <param name="args">The path of the file or directory and the access mode requested.</param>
    Task<IBeginAccessResult> BeginAccessAsync(IBeginAccessArgs args);

    bool CanHandle(FileSystemInfoBase path);
    Task<bool> CanHandleAsync(FileSystemInfoBase path);

    void Delete(FileSystemInfoBase item);

    Task DeleteAsync(FileSystemInfoBase item);

    /// <summary>
    /// Relinquishes access to a file system object.
    /// </summary>
    /// <param name="args">The path of the file or directory and the access details.</param>
    Task EndAccessAsync(IEndAccessArgs args);

    /// <summary>
    /// Each handler may return its own result, so callers look at every entry rather than only the
    /// first.
    /// </summary>
    IEnumerable<IIsEditingAllowedResult> IsEditingAllowed(FileSystemInfoBase path);

    void Move(FileSystemInfoBase from, FileSystemInfoBase to);
    Task MoveAsync(FileSystemInfoBase from, FileSystemInfoBase to);

    void SendToTrash(FileSystemInfoBase fileInfo);
  }
  public interface IFileSystemOperationsInfo
  {
    /// <summary>
    /// Tells whether the built-in file system operations are in use, as opposed to ones supplied by
    /// an extension.
    /// </summary>
    bool HasDefaultFileSystemOperations { get; }

    /// <summary>Raised when the file system operations in use change (a handler was added or removed).</summary>
    event System.EventHandler OnFileSystemOperationsChanged;
  }


}
