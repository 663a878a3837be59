namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// The user's settings, which the host registers; the document-understanding service is handed it.
    /// </summary>
    internal interface IUserSettingsProvider
    {
        /// <summary>
        /// The user's settings, or null when none are stored.
        /// </summary>
        Models.UserSettings UserSettings { get; }

        /// <summary>Stores the settings as they are now.</summary>
        Task SaveAsync();

        /// <summary>Changes the settings and stores them.</summary>
        Task UpdateAsync(Action<Models.UserSettings> updateAction);
    }
}
