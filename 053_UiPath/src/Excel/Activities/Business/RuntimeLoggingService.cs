/*
 * Forwards messages to the workflow runtime as non-user log entries, each tagged with the workflow
 * instance id given at construction.
 */
using System;
using UiPath.Activities.Contracts;
using UiPath.Excel.Contract;

namespace UiPath.Excel.Activities.Business
{
    internal class RuntimeLoggingService : ILoggingService
    {
        private IWorkflowRuntime WorkflowRuntime { get; }

        private Guid WorkflowInstanceId { get; }

        public RuntimeLoggingService(IWorkflowRuntime workflowRuntime, Guid workflowInstanceId)
        {
            WorkflowRuntime = workflowRuntime;
            WorkflowInstanceId = workflowInstanceId;
        }

        public void Log(string message, System.Diagnostics.TraceEventType eventType)
        {
            // Every call builds a new LogMessage with IsUserLog set to false.
            var logMessage = new LogMessage
            {
                EventType = eventType,
                IsUserLog = false,
                Message = message,
            };
            WorkflowRuntime.Log(logMessage, WorkflowInstanceId);
        }
    }
}
