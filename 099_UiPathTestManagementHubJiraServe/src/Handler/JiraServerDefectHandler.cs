/*
 * Handles defect-creation commands for Jira Server through JiraDefectHandlerBase, whose type
 * argument ties it to JiraServerCreateDefectBackgroundTaskHandler. The initializer registers it
 * for CreateConnectorDefect under the "Jira" key and also registers that task handler.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Handler;
using UiPath.TestManagementHub.JiraServer.Connector.BackgroundTasks;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.JiraServer.Connector.Handler;

public class JiraServerDefectHandler(ILogger<JiraServerDefectHandler> logger, IMapper mapper, IBackgroundTaskService<JiraBackgroundTask> taskService, ISimpleServiceBus simpleServiceBus, IOperationContextAccessor operationContext)
    : JiraDefectHandlerBase<JiraServerCreateDefectBackgroundTaskHandler>(logger, mapper, taskService, simpleServiceBus, operationContext) {
}
