namespace UiPath.MobileAutomation.Enums
{
    /// <summary>
    /// The step of a target search whose matches are asked for.
    /// </summary>
    internal enum TargetSearchSteps
    {
        Selector,
        FuzzySelector,
    }
}
