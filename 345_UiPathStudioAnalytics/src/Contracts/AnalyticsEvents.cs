namespace UiPath.Studio.Analytics.Contracts
{
    /// <summary>
    /// The events that the studio reports; a name's underscores become dots when sent (see
    /// EventHelpers.ToAnalyticsName).
    /// </summary>
    public enum AnalyticsEvents
    {
        /// <summary>A user action, named by the ActionName property.</summary>
        Action_Executed
    }

    public enum AnalyticsEventsProperties
    {
        ActionName,

        /// <summary>The value that goes with an action (what it was used on).</summary>
        Parameters
    }
}
