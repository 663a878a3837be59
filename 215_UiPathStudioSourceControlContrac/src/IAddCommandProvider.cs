/*
 * Supplies the dashboard buttons a provider contributes for adding items, as a sequence for
 * callers to enumerate.
 */
using System.Collections.Generic;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface IAddCommandProvider
    {
        IEnumerable<DashboardButtonDescription> GetAddButtons();
    }
}
