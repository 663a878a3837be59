/*
 * Wraps any unexpected exception as a LicenseException with a fixed message and status
 * GenericError, so callers can handle every licensing failure through the base type.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Core.Exceptions
{
	[Serializable]
	public class GenericLicenseException : LicenseException
	{
		private const string ExceptionMessage = "Exception during licensing operation";

		/// <inheritdoc />
		protected GenericLicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public GenericLicenseException(Exception e) : base(ExceptionMessage, e)
		{
			OperationStatus = Core.OperationStatus.OperationStatus.GenericError;
		}
	}
}
