/*
 * Declares an empty subclass of CoreBackgroundTask that adds no members.
 */
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;

namespace UiPath.TestManagementHub.TestManagement.BackgroundTasks;

public class CoreBackgroundTaskInternal : CoreBackgroundTask { }
