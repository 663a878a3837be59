/*
 * Raised with no inner exception when license model data is missing or does not match the caller's
 * ids, as in SecurityHelper.ValidateLicenseModelData. The status is always
 * IncompatibleLicensingModelData.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Core.Exceptions
{
	[Serializable]
	public class IncompatibleLicenseModelDataException : LicenseException
	{
		private const string ExceptionMessage = "Incompatible license model data";

		/// <inheritdoc />
		protected IncompatibleLicenseModelDataException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public IncompatibleLicenseModelDataException() : base(ExceptionMessage)
		{
			OperationStatus = Core.OperationStatus.OperationStatus.IncompatibleLicensingModelData;
		}
	}
}
