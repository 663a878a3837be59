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

        // The names the workflow plug-in's publish and governance code gives the same outputs.
        StandardProcess = Process,
        Release = OutputTypeOfTheProject,
        UiPathProcess = Process,
        Project = Process,
        TestAutomation = Tests,
        UiAutomation = Objects,
        ObjectBrowserPackage = Objects,
        Template = TemplateProject,
        Templates = TemplateProject,
        Package = OutputTypeOfTheProject,
    }
}
