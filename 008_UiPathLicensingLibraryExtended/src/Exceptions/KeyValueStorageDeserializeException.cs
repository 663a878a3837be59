/*
 * Wraps a failure to deserialize the stored key-value license data in a LicenseException that
 * carries the LicenseFileCorrupt status, with the original exception kept as the inner exception.
 */
#nullable enable

using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Extended.Exceptions
{
    /// <summary>
    ///     Exception thrown when key value dictionary can not be deserialized
    /// </summary>
    [Serializable]
    public class KeyValueStorageDeserializeException : LicenseException
    {
        /// <summary>
        /// Every instance uses this fixed message, so the details of what went wrong live only in
        /// the inner exception.
        /// </summary>
        private const string ExceptionMessage = "Exception during license data deserialization";

        /// <summary>
        ///     Default constructor needed for serialization
        /// </summary>
        protected KeyValueStorageDeserializeException(SerializationInfo info, StreamingContext context) : base(info,
            context)
        {
        }

        /// <summary>
        ///     Constructs KeyValueStorageDeserializeException with an internal exception
        /// </summary>
        /// <param name="e">internal exception</param>
        public KeyValueStorageDeserializeException(Exception e) : base(ExceptionMessage, e)
        {
            // Callers can branch on OperationStatus instead of on the exception type. The status
            // is set here after the base constructor runs, and the serialization constructor does
            // not set it.
            OperationStatus = OperationStatus.LicenseFileCorrupt;
        }
    }
}
