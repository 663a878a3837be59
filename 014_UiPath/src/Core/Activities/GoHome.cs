namespace UiPath.Core.Activities
{
    /// <summary>
    ///     Makes the browser go to the home page.
    /// </summary>
    public class GoHome : BrowserActivity
    {
        /// <summary>
        /// Called with a non-null browser, as BrowserActivity guarantees.
        /// </summary>
        protected override void ExecuteBrowserAction(Browser browser)
        {
            browser.GoHome();
        }
    }
}
