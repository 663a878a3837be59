namespace UiPath.Studio.Contracts.Publish
{
    /// <summary>Publishes the project with the settings, as the output type given.</summary>
    public class PublishProjectCommand
    {
        public PublishProjectCommand(IProject project, PublishSettings publishSettings, PublishOutputType? publishOutputType)
        {
            Project = project;
            PublishSettings = publishSettings;
            PublishOutputType = publishOutputType;
        }

        public IProject Project { get; }

        public PublishSettings PublishSettings { get; }

        /// <summary>What the project is published as; null: its own output type.</summary>
        public PublishOutputType? PublishOutputType { get; }
    }
}
