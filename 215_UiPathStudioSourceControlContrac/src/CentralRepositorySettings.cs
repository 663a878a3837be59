namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// Base for provider-specific central repository settings; members are virtual so providers can
    /// override them.
    /// </summary>
    public abstract class CentralRepositorySettings
    {
        /// <summary>
        /// Gets or sets whether the prompt should be disabled when a user edits a local file.
        /// </summary>
        public virtual bool? EditFilePromptDisabled { get; set; }
    }
}
