/*
 * Exception with the SearchNotAvailable error code and the caller's message, optionally wrapping
 * the inner exception that caused it.
 */
namespace UiPath.TestManagementHub.Common.Exceptions
{
    public class SearchNotAvailableException: CustomException
    {

        public SearchNotAvailableException(string message)
            : base(ApplicationErrorCode.SearchNotAvailable, message)
        {
        }

        public SearchNotAvailableException(string message, Exception innerException)
            : base(ApplicationErrorCode.SearchNotAvailable, message, innerException)
        {
        }
    }
}
