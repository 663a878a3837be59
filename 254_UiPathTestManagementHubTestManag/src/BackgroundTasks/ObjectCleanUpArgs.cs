/*
 * Arguments naming one object to clean up: its type and id.
 */
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks;

public class ObjectCleanUpArgs
{
    public ObjectType ObjectType { get; set; }

    public Guid ObjectId { get; set; }
}
