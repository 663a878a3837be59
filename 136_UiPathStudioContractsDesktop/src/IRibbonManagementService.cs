namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>The studio's ribbon and its dashboard (backstage) pages.</summary>
    public interface IRibbonManagementService
    {
        /// <summary>Opens the dashboard on the page with this key.</summary>
        void ShowDashboardPage(string pageKey);
    }
}
