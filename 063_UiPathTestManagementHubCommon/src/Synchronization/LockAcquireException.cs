/*
 * Exception raised when a lock cannot be acquired; both constructors pass their arguments on to
 * ApplicationException.
 */
namespace UiPath.TestManagementHub.Common.Synchronization;

public class LockAcquireException : ApplicationException
{
    public LockAcquireException(string message) : base(message)
    {
    }

    public LockAcquireException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
