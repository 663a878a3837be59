/*
 * Reports a failed license signature check as a LicenseException with the
 * LicenseSignatureValidationFailed status, built from either a detail text or a caught exception.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Extended.Exceptions
{
    [Serializable]
    public class LicenseSignatureValidationException : LicenseException
    {
        private const string ExceptionMessage = "Invalid License signature";
        
        protected LicenseSignatureValidationException(SerializationInfo info, StreamingContext context) : base(info,context)
        {
        }

        /// <summary>
        /// The detail follows a colon, so "expired" gives "Invalid License signature:expired"; a
        /// null detail leaves only the prefix and colon.
        /// </summary>
        public LicenseSignatureValidationException(string message) : base(ExceptionMessage + ":" + message)
        {
            OperationStatus = OperationStatus.LicenseSignatureValidationFailed;
        }
        
        public LicenseSignatureValidationException(Exception e) : base (ExceptionMessage, e)
        {
            OperationStatus = OperationStatus.LicenseSignatureValidationFailed;
        }
    }
}
