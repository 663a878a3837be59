/*
 * Wraps a failure raised while saving license data as a LicenseException tagged with the
 * LicenseFileSaveFailure status.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Extended.Exceptions
{
    [Serializable]
    public class KeyValueStorageSaveException : LicenseException
    {
        private const string ExceptionMessage = "Exception while saving license data ";

        protected KeyValueStorageSaveException(SerializationInfo info, StreamingContext context) : base (info,context)
        {
        }

        /// <summary>
        /// The caught exception becomes the inner exception, so its details stay available beside
        /// the fixed message.
        /// </summary>
        public KeyValueStorageSaveException(Exception e) : base(ExceptionMessage, e)
        {
            OperationStatus = OperationStatus.LicenseFileSaveFailure;
        }
    }
}
