/*
 * Flags for cloning a test set, covering labels and documents, each switched on or off.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CloneTestSet
{
    public bool Labels { get; set; }
    public bool Documents { get; set; }
}
