namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Makes the browser go back one page in history.
    /// </summary>
    public sealed class GoBack : BrowserActivity
    {
        /// <summary>
        /// Called with a non-null browser, as BrowserActivity guarantees.
        /// </summary>
        protected override void ExecuteBrowserAction(Browser browser)
        {
            browser.GoBack();
        }
    }
}
