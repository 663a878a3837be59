/*
 * Builds the show-history action control for a given path.
 */
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IShowHistoryUiService
    {
        ActionControlDescription CreateShowHistoryControl(string path);
    }
}
