/*
 * Maps an item Status to WPF DrawingImage icons, separately for the project explorer and the
 * change list.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using System.Windows.Media;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IStatusIconService
    {
        DrawingImage GetProjectExplorerIcon(Status itemStatus);
        DrawingImage GetChangeListIcon(Status itemStatus);
    }
}
