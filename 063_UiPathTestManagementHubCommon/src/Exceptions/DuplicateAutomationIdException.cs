/*
 * Exception for a duplicate automation id that always carries the DuplicateAutomationId error
 * code.
 */
namespace UiPath.TestManagementHub.Common.Exceptions
{
    public class DuplicateAutomationIdException : CustomException
    {
        public DuplicateAutomationIdException(string message)
            : base(ApplicationErrorCode.DuplicateAutomationId, message)
        {
        }
        /// <summary>
        /// Extra data can be given either as a dictionary or as one key-value pair; both are passed
        /// to the base constructor.
        /// </summary>
        public DuplicateAutomationIdException(string message, IDictionary<string, object> data)
           : base(ApplicationErrorCode.DuplicateAutomationId, message, data)
        {
        }

        public DuplicateAutomationIdException(string message, KeyValuePair<string, object> data)
           : base(ApplicationErrorCode.DuplicateAutomationId, message, data)
        {
        }
    }
}
