/*
 * Pairs a form's path with its metadata in a record whose properties stay settable after
 * construction, and offers a shared Empty entry.
 */
namespace UiPath.Studio.Activities.Api.Forms
{
    public sealed record FormRepositoryEntry
    {
        public FormRepositoryEntry(string path, FormMetadata metadata)
        {
            Metadata = metadata;
            Path = path;
        }

        public FormMetadata Metadata { get; set; }

        public string Path { get; set; }

        /// <summary>
        /// Empty sets the path, display name, source ID and kind to empty strings rather than null.
        /// </summary>
        public static readonly  FormRepositoryEntry Empty = new(string.Empty, new FormMetadata()
        {
            DisplayName = string.Empty,
            Id = new FormSourceId(string.Empty),
            Kind = string.Empty
        });
    }
}
