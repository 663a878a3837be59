/*
 * Supplies the dashboard button description for adding a project, and also carries whatever
 * IAddCommandProvider requires of implementers.
 */
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Desktop.Services;

public interface IAddProjectUiService : IAddCommandProvider
{
    SourceControlDashboardButton GetAddToSourceControlButtonDescription();
}
