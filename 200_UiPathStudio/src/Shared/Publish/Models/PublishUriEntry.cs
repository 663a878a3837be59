namespace UiPath.Studio.Shared.Publish.Models
{
    /// <summary>
    /// A feed that was published to: its address and the key it took.
    /// </summary>
    public class PublishUriEntry
    {
        public PublishUriEntry(string publishUri, string apiKey)
        {
            PublishUri = publishUri;
            ApiKey = apiKey;
        }

        public string PublishUri { get; }

        public string ApiKey { get; }
    }
}
