namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Close a browser tab.
    /// </summary>
    public class CloseTab : BrowserActivity
    {
        /// <summary>
        /// Called with a non-null browser, as BrowserActivity guarantees.
        /// </summary>
        protected override void ExecuteBrowserAction(Browser browser)
        {
            browser.Close();
        }
    }
}
