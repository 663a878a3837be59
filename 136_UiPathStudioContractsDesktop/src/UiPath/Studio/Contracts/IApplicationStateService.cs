using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// What the studio allows now: file operations (none while a run holds the project), edits
    /// (none either under a restricted licence), and whether the open project can be edited;
    /// the properties raise change notifications.
    /// </summary>
    public interface IApplicationStateService : INotifyPropertyChanged
    {
        bool IsRestricted { get; }

        bool AllowFileOperations { get; }

        bool AllowEditOperations { get; }

        bool CanEditProject();

        Task Shutdown();
    }
}
