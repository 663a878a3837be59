namespace UiPath.MobileAutomation.Contracts.Find
{
    /// <summary>
    /// The interaction service's answer to a find request.
    /// </summary>
    internal interface ISearchResult
    {
    }
}
