/*
 * Flags for cloning a test case, covering labels, documents and requirement assignments, each
 * switched on or off.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CloneTestCase
{
    public bool Labels { get; set; }
    public bool Documents { get; set; }
    public bool AssignmentToRequirements { get; set; }
}
