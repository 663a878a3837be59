namespace UiPath.Studio.Analytics.Contracts
{
    /// <summary>
    /// Keeps the analytics context: the events' common properties, with the open project's name.
    /// </summary>
    public interface IAnalyticsContextProvider
    {
        AnalyticsContext GetAnalyticsContext();

        void SetCurrentProjectName(string projectName);
    }
}
