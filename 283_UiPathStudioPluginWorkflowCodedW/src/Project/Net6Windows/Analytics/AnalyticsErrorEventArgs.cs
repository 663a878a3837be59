/*
 * Carries a failure's message, stack trace and extra error details to handlers of the command
 * actions' Faulted events, filled in through the constructor.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Analytics
{
    public class AnalyticsErrorEventArgs : EventArgs
    {
        public string Message { get; set; }

        public string StackTrace { get; set; }

        public string ErrorDetails { get; set; }

        public AnalyticsErrorEventArgs(string message, string stackTrace, string errorDetails)
        {
            Message = message;
            StackTrace = stackTrace;
            ErrorDetails = errorDetails;
        }
    }
}
