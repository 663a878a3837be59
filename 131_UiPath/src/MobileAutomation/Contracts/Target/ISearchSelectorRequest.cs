namespace UiPath.MobileAutomation.Contracts.Target
{
    /// <summary>
    /// A request to search for the element that a selector names.
    /// </summary>
    internal interface ISearchSelectorRequest
    {
        /// <summary>
        /// Whether the text of the found element is included in the results.
        /// </summary>
        bool IncludeText { get; }
    }
}
