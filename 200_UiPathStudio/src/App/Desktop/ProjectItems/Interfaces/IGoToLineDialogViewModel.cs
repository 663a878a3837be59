using System.ComponentModel;

namespace UiPath.Studio.App.Desktop.ProjectItems.Interfaces
{
    /// <summary>
    /// The go-to-line dialog's state: the one-based line number that the user types, as text.
    /// </summary>
    public interface IGoToLineDialogViewModel : INotifyPropertyChanged
    {
        string TargetLine { get; set; }
    }
}
