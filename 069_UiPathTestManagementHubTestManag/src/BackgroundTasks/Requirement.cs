/*
 * Three boolean switches for labels, documents and test case assignments, each false until set.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

public class Requirement
{
    public bool Labels { get; set; }
    public bool Documents { get; set; }
    public bool TestCaseAssignments { get; set; }
}
