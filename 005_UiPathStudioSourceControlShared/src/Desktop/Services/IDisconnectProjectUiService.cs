/*
 * Supplies the source control dashboard button description for disconnecting a project.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Desktop.Services;

public interface IDisconnectProjectUiService
{
    SourceControlDashboardButton GetDisconnectButtonDescription();
}
