/*
 * An exception counts as retriable only if it implements ICanRetryException and its CanRetry is
 * true.
 */
using UiPath.UIAutomationNext.Exceptions;

namespace UiPath.ClipboardAI.Extensions;

internal static class ExceptionExtensions
{
    public static bool IsRetriableException(this Exception ex)
    {
        return ex is ICanRetryException { CanRetry: true };
    }
}
