namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Makes the browser go forward one page in history.
    /// </summary>
    public class GoForward : BrowserActivity
    {
        /// <summary>
        /// Called with a non-null browser, as BrowserActivity guarantees.
        /// </summary>
        protected override void ExecuteBrowserAction(Browser browser)
        {
            browser.GoForward();
        }
    }
}
