/*
 * Wraps a failure to load the stored key-value license data in a LicenseException that carries the
 * LicenseFileLoadFailure status, with the original exception kept as the inner exception.
 */
#nullable enable

using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Extended.Exceptions
{
    /// <summary>
    ///     Exception thrown when key value dictionary can not be loaded
    /// </summary>
    [Serializable]
    public class KeyValueStorageLoadException : LicenseException
    {
        /// <summary>
        /// Every instance uses this fixed message, so the cause is carried only by the inner
        /// exception passed to the constructor.
        /// </summary>
        private const string ExceptionMessage = "Exception while loading license data ";
        
        /// <summary>
        ///     Default constructor needed for serialization
        /// </summary>
        protected KeyValueStorageLoadException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        ///     Constructs KeyValueStorageLoadException with an internal exception
        /// </summary>
        /// <param name="e">internal exception</param>
        public KeyValueStorageLoadException(Exception e) : base(ExceptionMessage, e)
        {
            // Marks the failure as a load failure, which is a different status from the
            // corrupt-file status used when deserialization fails.
            OperationStatus = OperationStatus.LicenseFileLoadFailure;
        }
    }
}
