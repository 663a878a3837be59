namespace UiPath.Shared.Contracts.Contracts
{
    /// <summary>
    /// Setting that induces user to select a value from a list
    /// </summary>
    internal interface IEnumSetting : ISetting
    {
        /// <summary>
        /// List of values user can select. Must not be empty
        /// </summary>
        string[] Values { get; }

        /// <summary>
        /// Function for converting values to human-readable strings
        /// </summary>
        Func<string, string> GetDisplayName { get; }
    }
}
