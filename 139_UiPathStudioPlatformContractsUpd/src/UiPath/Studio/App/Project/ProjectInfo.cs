namespace UiPath.Studio.App.Project
{
    /// <summary>
    /// What the recent projects list keeps of a project: its language, output type and profile
    /// (as their names) and whether it is a template.
    /// </summary>
    public class ProjectInfo
    {
        public string ProjectLanguage { get; set; }

        public string OutputType { get; set; }

        public string Profile { get; set; }

        public bool IsTemplate { get; set; }
    }
}
