/*
 * Builds the undo action control for a given file.
 */
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IUndoUiService
    {
        ActionControlDescription CreateUndoControl(string file);
    }
}
