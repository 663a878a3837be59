/*
 * Exception for an attachment object type that is not supported, always carrying the
 * AttachmentObjectTypeNotSupported error code.
 */
namespace UiPath.TestManagementHub.Common.Exceptions
{
    public class UnsupportedAttachmentObjectTypeException : CustomException
    {
        public UnsupportedAttachmentObjectTypeException(string message)
            : base(ApplicationErrorCode.AttachmentObjectTypeNotSupported, message)
        {
        }

        /// <summary>
        /// Extra data may be a dictionary or a single key-value pair; either one is handed to the
        /// base constructor.
        /// </summary>
        public UnsupportedAttachmentObjectTypeException(string message, IDictionary<string, object> data)
           : base(ApplicationErrorCode.AttachmentObjectTypeNotSupported, message, data)
        {
        }

        public UnsupportedAttachmentObjectTypeException(string message, KeyValuePair<string, object> data)
           : base(ApplicationErrorCode.AttachmentObjectTypeNotSupported, message, data)
        {
        }
    }
}
