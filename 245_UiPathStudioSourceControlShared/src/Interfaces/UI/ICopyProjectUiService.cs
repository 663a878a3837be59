/*
 * Supplies the dashboard button description for the copy-to-source-control action.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface ICopyProjectUiService
    {
        SourceControlDashboardButton GetCopyToSourceControlButtonDescription();
    }
}
