namespace UiPath.Studio.Contracts.Publish
{
    public enum PublishOutputType
    {
        OutputTypeOfTheProject,
        Process,
        Library,
        Tests,
        Objects,
        OutputFolder,
        TemplateProject,
    }
}
