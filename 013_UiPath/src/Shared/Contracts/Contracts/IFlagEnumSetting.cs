namespace UiPath.Shared.Contracts.Contracts
{
    /// <summary>
    /// Setting that allows the user to select multiple values from a given list
    /// </summary>
    internal interface IFlagEnumSetting : ISetting
    {
        /// <summary>
        /// List of values user can select. Must not be empty
        /// </summary>
        string[] Values { get; }

        /// <summary>
        /// Subset of the <see cref="Values"/> that is internally selected as default
        /// </summary>
        string[] DefaultValues { get; }

        /// <summary>
        /// Function for converting values to human-readable strings
        /// </summary>
        Func<string, string> GetDisplayName { get; }
    }
}
