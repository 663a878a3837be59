/*
 * Exception that wraps an inner failure with an error code and message chosen by the caller.
 */
namespace UiPath.TestManagementHub.Common.Exceptions;

public class OrchestratorExecutionException : CustomException
{
    public OrchestratorExecutionException(ApplicationErrorCode errorCode, string message, Exception innerException)
        : base(errorCode, message, innerException)
    {
    }
}
