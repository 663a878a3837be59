/*
 * Dialog outcome together with the repository URL the browser returned.
 */
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IRepoBrowserResult : IDialogResult
    {
        string Url { get; }
    }
}
