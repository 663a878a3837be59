namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows.Analytics
{
    /// <summary>
    /// The payload of a coded-workflow command's usage event, sent as JSON: whether the command
    /// ran, and for a failure its message, details and stack trace.
    /// </summary>
    public class CodedWorkflowAnalyticsMessage
    {
        public bool IsSuccessful { get; set; }

        public string ErrorMessage { get; set; }

        public string ErrorDetails { get; set; }

        public string StackTrace { get; set; }

        public static CodedWorkflowAnalyticsMessage Success() => new CodedWorkflowAnalyticsMessage { IsSuccessful = true };

        public static CodedWorkflowAnalyticsMessage Failed(string errorMessage, string errorDetails, string stackTrace) =>
            new CodedWorkflowAnalyticsMessage { IsSuccessful = false, ErrorMessage = errorMessage, ErrorDetails = errorDetails, StackTrace = stackTrace };
    }
}
