/*
 * Adds to the add-command provider contract one method that returns a dashboard button
 * description.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface IAddProjectUiService : IAddCommandProvider
    {
        SourceControlDashboardButton GetAddToSourceControlButtonDescription();
    }
}
