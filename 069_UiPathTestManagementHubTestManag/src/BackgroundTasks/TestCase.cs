/*
 * Three boolean switches for labels, documents and requirement assignments, each false until set.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

public class TestCase
{
    public bool Labels { get; set; }
    public bool Documents { get; set; }
    public bool AssignmentToRequirements { get; set; }
}
