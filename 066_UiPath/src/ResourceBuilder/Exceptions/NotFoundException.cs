/*
 * Exception carrying a caller-supplied error code and an optional settable payload; unlike
 * BadRequestException it has no default code and no factory.
 */
using System;

namespace UiPath.ResourceBuilder.Exceptions
{
    [Serializable]
    public class NotFoundException : Exception
    {
        public NotFoundException(string errorCode, string message) : base(message) => ErrorCode = errorCode;

        public NotFoundException(string errorCode, string message, Exception innerException) : base(message, innerException) => ErrorCode = errorCode;

        public string ErrorCode { get; }

        public object ExceptionData { get; set; }
    }
}
