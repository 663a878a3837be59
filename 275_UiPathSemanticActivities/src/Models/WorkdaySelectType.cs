namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Database Field (Select) Type used in Workday
    /// </summary>
    internal enum WorkdaySelectType
    {
        /// <summary>
        /// Select values mean a button has to be clicked before the popup opens.
        /// </summary>
        None,

        /// <summary>
        /// Multi select (supporting multiple values)
        /// </summary>
        MultiSelect,

        /// <summary>
        /// Select button (need to be clicked to open popup)
        /// </summary>
        Select
    }
}
