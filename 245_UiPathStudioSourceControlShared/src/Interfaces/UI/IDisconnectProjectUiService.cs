/*
 * Supplies the dashboard button description for the disconnect action.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IDisconnectProjectUiService
    {
        SourceControlDashboardButton GetDisconnectButtonDescription();
    }
}
