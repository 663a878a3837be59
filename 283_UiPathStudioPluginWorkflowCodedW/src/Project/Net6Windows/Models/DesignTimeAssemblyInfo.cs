namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Models
{
    internal class DesignTimeAssemblyInfo
    {
        public int DesignSourceCodeHash { get; set; }
        public string RelativeFileName { get; set; }

        public string[] Packages { get; set; }
    }
}
