namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Loads the browser's current page again.
    /// </summary>
    public sealed class RefreshBrowser : BrowserActivity
    {
        protected override void ExecuteBrowserAction(Browser browser)
        {
            browser.Refresh();
        }
    }
}
