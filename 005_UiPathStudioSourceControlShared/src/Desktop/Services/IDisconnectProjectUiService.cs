using UiPath.Studio.SourceControl.Contracts.Desktop.ViewModels;

namespace UiPath.Studio.SourceControl.Shared.Desktop.Services;

public interface IDisconnectProjectUiService
{
    /// <summary>
    /// Describes the dashboard button that disconnects a project from version control.
    /// </summary>
    SourceControlDashboardButton GetDisconnectButtonDescription();
}
