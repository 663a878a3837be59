/*
 * Holds two boolean switches, Labels and Documents, passed as task arguments.
 */
namespace UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

public class CloneTestSetBackgroundTaskArgs
{
    public bool Labels { get; set; }

    public bool Documents { get; set; }
}
