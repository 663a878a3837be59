/*
 * Pairs an automation's project name with its test case name.
 */
namespace UiPath.TestManagementHub.JiraApi.Serialization.Get
{
    public class AutomationInformation
    {
        public string ProjectName { get; set; }
        public string TestCaseName { get; set; }
    }
}
