/*
 * Exception for a rejected file type that always carries the FileTypeNotSupported error code.
 */
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Common.Exceptions
{
    public class UnsupportedFileTypeException : CustomException
    {
        /// <summary>
        /// Builds the message by inserting the extension into a validation message format and
        /// records the extension under the key fileType; e.g. extension .exe is stored as fileType
        /// = .exe.
        /// </summary>
        public UnsupportedFileTypeException(string fileExtension)
            : this(string.Format(ErrorCodes.Validation_Attachment_FileTypeNotAccepted, fileExtension), new KeyValuePair<string, object>("fileType", fileExtension))
        {
        }

        public UnsupportedFileTypeException(string message, IDictionary<string, object> data)
            : base(ApplicationErrorCode.FileTypeNotSupported, message, data)
        {
        }

        public UnsupportedFileTypeException(string message, KeyValuePair<string, object> data)
            : base(ApplicationErrorCode.FileTypeNotSupported, message, data)
        {
        }
    }
}
