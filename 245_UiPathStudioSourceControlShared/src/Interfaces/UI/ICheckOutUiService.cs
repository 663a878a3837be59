/*
 * Exposes the checkout action as a parameterless TaskCommand and as a dashboard button
 * description.
 */
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.SourceControl.Shared.Interfaces.UI
{
    public interface ICheckOutUiService
    {
        TaskCommand CheckOutCommand { get; }

        SourceControlDashboardButton GetCheckOutButtonDescription();
    }
}
