using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// A status bar item that a source control provider shows.
    /// </summary>
    public interface ISourceControlStatusBarItemViewModel : IStatusBarItemViewModel
    {
    }
}
