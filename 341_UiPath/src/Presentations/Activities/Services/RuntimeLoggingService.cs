/*
 * Sends log messages to the workflow runtime for one workflow instance, whose runtime and id are
 * fixed at construction. Each message is marked as a non-user log with the caller's event type.
 */
using System.Diagnostics;
using UiPath.Activities.Contracts;
using UiPath.Presentations.Extensions;

namespace UiPath.Presentations.Activities.Services
{
    internal class RuntimeLoggingService : ILoggingService
    {
        private IWorkflowRuntime WorkflowRuntime { get; }

        private System.Guid WorkflowInstanceId { get; }

        public RuntimeLoggingService(IWorkflowRuntime workflowRuntime, System.Guid workflowInstanceId)
        {
            WorkflowRuntime = workflowRuntime;
            WorkflowInstanceId = workflowInstanceId;
        }

        public void Log(string message, TraceEventType eventType)
        {
            var logMessage = new LogMessage()
            {
                EventType = eventType,
                IsUserLog = false,
                Message = message
            };

            // A null runtime given to the constructor fails here, not when the service is created.
            WorkflowRuntime.Log(logMessage, WorkflowInstanceId);
        }
    }
}
