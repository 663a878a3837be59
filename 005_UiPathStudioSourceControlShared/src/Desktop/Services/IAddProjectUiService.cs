using UiPath.Studio.SourceControl.Contracts.Desktop.Services;
using UiPath.Studio.SourceControl.Contracts.Desktop.ViewModels;

namespace UiPath.Studio.SourceControl.Shared.Desktop.Services;

/// <summary>
/// Extends IAddCommandProvider, so one implementation supplies both the dashboard button and the
/// add command.
/// </summary>
public interface IAddProjectUiService : IAddCommandProvider
{
    SourceControlDashboardButton GetAddToSourceControlButtonDescription();
}
