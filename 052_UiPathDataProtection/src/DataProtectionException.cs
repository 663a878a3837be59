/*
 * Exception for data-protection failures that carries a DataProtectionError category along with
 * the message and optional inner exception. Constructors without a category chain to UnknownError.
 * The parameterless and serialization constructors leave ErrorType at its default, which is also
 * UnknownError.
 */
using System;
using System.Runtime.Serialization;

namespace UiPath.DataProtection
{
    [Serializable]
    public class DataProtectionException : Exception
    {
        public DataProtectionException() { }

        public DataProtectionException(string message)
            : this(message, DataProtectionError.UnknownError)
        { }

        public DataProtectionException(string message, DataProtectionError errorType) : base(message)
        {
            ErrorType = errorType;
        }

        public DataProtectionException(string message, Exception innerException) 
            : this(message, innerException, DataProtectionError.UnknownError)
        { }

        public DataProtectionException(string message, Exception innerException, DataProtectionError errorType) : base(message, innerException)
        {
            ErrorType = errorType;
        }

        protected DataProtectionException(SerializationInfo serializationInfo, StreamingContext streamingContext) : base(serializationInfo, streamingContext)
        { }

        /// <summary>
        /// Callers can branch on this value, for example KeyNotFound versus InvalidKeyFormat,
        /// instead of parsing the message.
        /// </summary>
        public DataProtectionError ErrorType { get; }
    }
}
