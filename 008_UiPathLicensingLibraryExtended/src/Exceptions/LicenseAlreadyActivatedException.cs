/*
 * Reports that a license is already activated, as a LicenseException tagged with the
 * LicenseAlreadyActivated status and a fixed message.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.Exceptions;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Extended.Exceptions
{
    [Serializable]
    public class LicenseAlreadyActivatedException : LicenseException
    {
        private const string ExceptionMessage = "There is a license already activated";
        
        protected LicenseAlreadyActivatedException(SerializationInfo info, StreamingContext context) : base(info,context)
        {
        }
        
        /// <summary>
        /// Takes no arguments and has no inner exception, so the message and status are the same on
        /// every throw.
        /// </summary>
        public LicenseAlreadyActivatedException() : base (ExceptionMessage)
        {
            OperationStatus = OperationStatus.LicenseAlreadyActivated;
        }
    }
}
