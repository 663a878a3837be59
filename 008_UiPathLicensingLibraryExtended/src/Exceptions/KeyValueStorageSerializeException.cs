/*
 * Wraps a failure raised while serializing license data as a LicenseException tagged with the
 * DataSerializationError status.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Extended.Exceptions
{
    [Serializable]
    public class KeyValueStorageSerializeException : LicenseException
    {
        private const string ExceptionMessage = "Exception during license data serialization";

        /// <summary>
        /// Used when the exception is deserialized; only the base constructor runs, so this class
        /// sets no status itself.
        /// </summary>
        protected KeyValueStorageSerializeException(SerializationInfo info, StreamingContext context) : base (info,context)
        {
        }

        public KeyValueStorageSerializeException(Exception e) : base(ExceptionMessage, e)
        {
            OperationStatus = OperationStatus.DataSerializationError;
        }
    }
}
