namespace UiPath.Studio.Governance.Models
{
    /// <summary>
    /// What a category config records about itself: the version of its shape.
    /// </summary>
    public class ConfigMetadata
    {
        public ConfigMetadata(string version)
        {
            Version = version;
        }

        public string Version { get; }
    }
}
