namespace UiPath.Project.ProjectData
{
    /// <summary>
    /// What a template project gives the projects made from it: their default name and description.
    /// </summary>
    public class TemplateProjectData
    {
        public string DefaultProjectName { get; set; }

        public string DefaultProjectDescription { get; set; }
    }
}
