using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.AddInFramework
{
    /// <summary>
    /// The shell's side of a UI element that another process hosts: the element that shows it in
    /// the shell, closed when the shell no longer needs it.
    /// </summary>
    public interface IUIElementAddInContractHost
    {
        FrameworkElement View { get; }

        void Close();
    }
}
