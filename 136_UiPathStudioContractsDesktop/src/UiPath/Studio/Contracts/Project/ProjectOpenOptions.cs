namespace UiPath.Studio.Contracts.Project
{
    /// <summary>How a project is opened: whether it is a new one, and whether its validation on opening is skipped.</summary>
    public class ProjectOpenOptions
    {
        public ProjectOpenOptions(bool isNewProject)
        {
            IsNewProject = isNewProject;
        }

        public bool IsNewProject { get; }

        public bool SkipValidation { get; set; }
    }
}
