namespace UiPath.Studio.Contracts.Desktop.StartPage
{
    /// <summary>
    /// The start page's list of recent projects (the shell hands it to the plug-ins).
    /// </summary>
    public interface IRecentProjectsService
    {
        void AddProject(IProject project);
    }
}
