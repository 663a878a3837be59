namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// The start screen (dashboard) of the ribbon: shows one of its pages or hides it.
    /// </summary>
    public interface IRibbonManagementService
    {
        /// <summary>Opens the dashboard on the page with this key.</summary>
        void ShowDashboardPage(string pageKey);

        void HideDashboard();
    }
}
