namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// Reports the object browser's usage; it works once it is created (at the shell domain's start).
    /// </summary>
    public interface IObjectBrowserAnalyticsService
    {
    }
}
