namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// One group of settings. Its Key must be unique among sections.
    /// </summary>
    internal interface IProjectSettingsSection
    {
        /// <summary>
        /// Key of the section. Must be unique
        /// </summary>
        string Key { get; }

        /// <summary>
        /// Title of the section
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Description of the section
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Flag that indicates whether section should be expanded by default. True for expanded, False for collapsed
        /// </summary>
        bool IsExpanded { get; }

        /// <summary>
        /// Gets the List of the settings in the ProjectSettingsSection
        /// </summary>
        IEnumerable<ISetting> Settings { get; }
    }
}
