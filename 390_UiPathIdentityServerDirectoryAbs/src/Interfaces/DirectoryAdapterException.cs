using System;

namespace UiPath.IdentityServer.Directory.Abstractions.Interfaces
{
    public class DirectoryAdapterException : Exception
    {
        public DirectoryAdapterErrorCode ErrorCode { get; }

        /// <summary>
        /// This overload leaves the message at the base exception default, so only ErrorCode
        /// identifies the failure.
        /// </summary>
        public DirectoryAdapterException(DirectoryAdapterErrorCode errorCode) => ErrorCode = errorCode;

        /// <summary>
        /// The message is the error code's name, passed through to the base exception along with
        /// the inner exception.
        /// </summary>
        /// <summary>
        /// The message is the error code's name followed by the detail (the name or value at fault).
        /// </summary>
        public DirectoryAdapterException(DirectoryAdapterErrorCode errorCode, string detail) : base($"{errorCode}: {detail}") => ErrorCode = errorCode;

        public DirectoryAdapterException(DirectoryAdapterErrorCode errorCode, Exception inner) : base(errorCode.ToString(), inner) => ErrorCode = errorCode;
    }
}
