/*
 * Reports that no license exists for the installation, as a LicenseException tagged with the
 * NotLicensed status and a fixed message.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Extended.Exceptions
{
    [Serializable]
    public class NotLicensedException : LicenseException
    {
        private const string ExceptionMessage = "No license exist for this installation";

        /// <summary>
        /// Serialization constructor; the status assignment in the public constructor does not run
        /// here.
        /// </summary>
        protected NotLicensedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public NotLicensedException() : base(ExceptionMessage)
        {
            OperationStatus = OperationStatus.NotLicensed;
        }
    }
}
