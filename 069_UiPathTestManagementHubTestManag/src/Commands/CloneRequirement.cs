/*
 * Flags for cloning a requirement, covering labels, documents and test case assignments, each
 * switched on or off.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CloneRequirement
{
    public bool Labels { get; set; }
    public bool Documents { get; set; }
    public bool TestCaseAssignments { get; set; }
}
