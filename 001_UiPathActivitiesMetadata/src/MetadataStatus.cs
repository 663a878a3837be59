namespace UiPath.ActivitiesMetadata
{
    /// <summary>
    /// Represents the state of an activity metadata entry.
    /// </summary>
    public enum MetadataStatus
    {
        /// <summary>
        /// Entry unchanged since it was loaded.
        /// </summary>
        NoChanges,

        Delete,
        Dirty
    }
}
