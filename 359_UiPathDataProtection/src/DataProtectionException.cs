/*
 * Exception that carries a DataProtectionError, so callers can branch on the kind of failure
 * rather than on the message. Constructors that take no error type set UnknownError.
 */
using System;
using System.Runtime.Serialization;
using UiPath.IdentityServer.Resources.Server;

namespace UiPath.DataProtection
{
    /// <summary>
    /// Represents a data protection specific exception.
    /// </summary>
    [Serializable]
    public class DataProtectionException : Exception
    {
        /// <summary>
        /// ErrorType keeps its default of 0, which is UnknownError.
        /// </summary>
        public DataProtectionException()
        {
        }

        public DataProtectionException(string message)
            : this(message, DataProtectionError.UnknownError)
        {
        }

        public DataProtectionException(string message, DataProtectionError errorType)
            : base(message)
        {
            ErrorType = errorType;
        }

        public DataProtectionException(string message, Exception innerException)
            : this(message, innerException, DataProtectionError.UnknownError)
        {
        }

        /// <summary>
        /// Used by the key providers and the vault client to wrap library exceptions while keeping
        /// both the cause and the error kind.
        /// </summary>
        public DataProtectionException(string message, Exception innerException, DataProtectionError errorType)
            : base(message, innerException)
        {
            ErrorType = errorType;
        }

        protected DataProtectionException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
        }

        /// <summary>
        /// Gets the data protection error type that caused the exception.
        /// </summary>
        public DataProtectionError ErrorType { get; }
    }
}
