/*
 * Wraps a failure to read license data as a LicenseException with status
 * IncompatibleLicenseFormat. SecurityHelper.ValidateToken uses it for the ArgumentException it
 * catches during validation.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Core.Exceptions
{
	[Serializable]
	public class IncompatibleLicenseFormatException : LicenseException
	{
		private const string ExceptionMessage = "Incompatible license format";

		/// <inheritdoc />
		protected IncompatibleLicenseFormatException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public IncompatibleLicenseFormatException(Exception e) : base(ExceptionMessage, e)
		{
			OperationStatus = Core.OperationStatus.OperationStatus.IncompatibleLicenseFormat;
		}
	}
}
