namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// Properties of setting
    /// </summary>
    internal interface ISetting
    {
        /// <summary>
        /// Key of the setting. Must be unique
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Label of the setting
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Description of the setting
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Default Value of the setting
        /// </summary>
        object DefaultValue { get; }

        /// <summary>
        /// Does the setting change default workflow designer behavior
        /// </summary>
        bool IsDesignTime { get; }
    }
}
