namespace UiPath.Studio.Shared.Publish.Models
{
    /// <summary>
    /// The application versions chosen when an object library was last published.
    /// </summary>
    public class PublishObjectLibraryEntry
    {
        public string LibraryId { get; set; }

        public string[] VersionReferences { get; set; }
    }
}
