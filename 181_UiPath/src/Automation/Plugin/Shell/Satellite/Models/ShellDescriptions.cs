/*
 * Plain data shapes describing a Studio instance: its profile, whether it is busy, and the name
 * and path of the open project.
 */
namespace UiPath.Automation.Plugin.Shell.Satellite.Models
{
    public class ProjectDescription
    {
        public string Name { get; set; }
        public string Path { get; set; }
    }

    public class StudioStateDescription
    {
        public string Profile { get; set; }
        public bool IsBusy { get; set; }
        public ProjectDescription CurrentProject { get; set; }
    }
}
