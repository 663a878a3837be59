/*
 * Closes the scheduler's generic BackgroundTaskInfo over nullable Guid for both type parameters
 * and adds no members.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.BackgroundTasks.Model;

namespace UiPath.TestManagementHub.Orchestrator.Domain;

public class OrchestratorBackgroundTask : BackgroundTaskInfo<Guid?, Guid?>
{
}
