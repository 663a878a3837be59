/*
 * Signals a license whose signature could not be validated. Both public constructors set status
 * LicenseSignatureValidationFailed.
 */
using System;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Core.Exceptions
{
	[Serializable]
	public class LicenseSignatureValidationException : LicenseException
	{
		private const string ExceptionMessage = "Invalid License signature";

		/// <inheritdoc />
		protected LicenseSignatureValidationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// The message is the given text, a colon, then the same text again. For example, "bad"
		/// becomes "bad:bad". No inner exception is kept.
		/// </summary>
		public LicenseSignatureValidationException(string message) : base(message + ":" + message)
		{
			OperationStatus = Core.OperationStatus.OperationStatus.LicenseSignatureValidationFailed;
		}

		/// <summary>
		/// SecurityHelper.ValidateToken uses this to wrap the token handler's invalid-signature
		/// exception under the fixed message.
		/// </summary>
		public LicenseSignatureValidationException(Exception e) : base(ExceptionMessage, e)
		{
			OperationStatus = Core.OperationStatus.OperationStatus.LicenseSignatureValidationFailed;
		}
	}
}
