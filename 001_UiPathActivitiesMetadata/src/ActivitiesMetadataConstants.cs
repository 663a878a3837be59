namespace UiPath.ActivitiesMetadata
{
    /// <summary>
    /// Constants related to activities metadata generation.
    /// </summary>
    public static class ActivitiesMetadataConstants
    {
        /// <summary>
        /// Name of the JSON metadata file that ships with activity packages.
        /// </summary>
        public const string ActivitiesMetadataFileName = "ActivitiesMetadata.json";
    }
}
