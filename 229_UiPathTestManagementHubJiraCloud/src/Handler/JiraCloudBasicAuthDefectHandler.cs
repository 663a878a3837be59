/*
 * Handles the CreateConnectorDefect command for the basic-auth Jira Cloud connector. The base
 * handler does the work, and the generic argument ties it to
 * JiraCloudBasicAuthCreateDefectBackgroundTaskHandler, the background task handler that creates
 * the Jira issue.
 */
using AutoMapper;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.BackgroundTasks;
using UiPath.TestManagementHub.Jira.Connector.Handler;
using UiPath.TestManagementHub.JiraCloud.Connector.BackgroundTasks;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.JiraCloud.Connector.Handler
{
    public class JiraCloudBasicAuthDefectHandler : JiraDefectHandlerBase<JiraCloudBasicAuthCreateDefectBackgroundTaskHandler>
    {
        public JiraCloudBasicAuthDefectHandler(ILogger<JiraCloudBasicAuthDefectHandler> logger,
            IMapper mapper,
            IBackgroundTaskService<JiraBackgroundTask> taskService,
            ISimpleServiceBus simpleServiceBus,
            IOperationContextAccessor operationContext) : base(logger, mapper, taskService, simpleServiceBus, operationContext)
        {
        }
    }
}
