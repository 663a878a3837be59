/*
 * Status codes for licensing outcomes. Each member carries an OperationStatusDescription giving an
 * error code and a user message. Ok is zero, InGracePeriod is the only positive member, and every
 * other member is negative. LicenseException subclasses set one of these, so a caught exception
 * maps straight to a code and a message.
 */
namespace UiPath.Licensing.Library.Core.OperationStatus
{
	public enum OperationStatus
	{
		/// <summary>
		/// Two null arguments mean no error code and no message, so the text comes from the
		/// Description property instead.
		/// </summary>
		[OperationStatusDescription(null, null, Description = "Success")]
		Ok = 0,
		[OperationStatusDescription(null, null, Description = "License in Grace period")]
		InGracePeriod = 100,

		/// <summary>
		/// Checks on stored license data. Each value is minus the code's number, so ERR1010 is
		/// -1010 and ERR1070 is -1070.
		/// </summary>
		[OperationStatusDescription("ERR1010", "License file content is altered. Validation failed.")]
		LicenseFileCorrupt = -1010,
		[OperationStatusDescription("ERR1020", "No Active license found for this installation.")]
		NotLicensed = -1020,
		[OperationStatusDescription("ERR1030", "Operation failed! Could not connect to the licensing server (or proxy if you're using one). Please retry in a few minutes.")]
		ServerConnectionFailure = -1030,
		[OperationStatusDescription("ERR1040", "Invalid license format, could not interpret the information from server.")]
		IncompatibleLicenseFormat = -1040,
		[OperationStatusDescription("ERR1050", "Invalid license format, could not validate signature.")]
		LicenseSignatureValidationFailed = -1050,
		[OperationStatusDescription("ERR1060", "License expired.")]
		LicenseExpired = -1060,
		[OperationStatusDescription("ERR1070", "Local date altering detected.")]
		StartDateTampered = -1070,

		/// <summary>
		/// Server-side codes follow the same rule: ERR104 is -104 and ERR110 is -110. ERR100
		/// through ERR504 here also appear as ServerErrorCode names, but ERR505 and ERR700 do not,
		/// and ServerErrorCode's ERR200 has no member here.
		/// </summary>
		[OperationStatusDescription("ERR100", "Activation failed! There are no more allowed activations on this license code.")]
		TooManyActivations = -100,
		[OperationStatusDescription("ERR101", "Activation failed! License cannot be activated prior to start date.")]
		BeforeStartDate = -101,
		[OperationStatusDescription("ERR102", "Activation failed! License expired.")]
		AfterEndDate = -102,
		[OperationStatusDescription("ERR103", "Invalid license! This license code doesn't seem to exist in the current reality.")]
		LicenseNotFound = -103,
		[OperationStatusDescription("ERR104", "License already activated!")]
		LicenseAlreadyActivated = -104,
		[OperationStatusDescription("ERR110", "Incompatible license model data")]
		IncompatibleLicensingModelData = -110,
		[OperationStatusDescription("ERR106", "Licensing model data missing. Without it, the license cannot be activated.")]
		LicensingModelDataMissing = -106,
		/// <summary>
		/// ERR500 and ERR501 share one message. ERR503 and ERR504 reuse the ServerConnectionFailure
		/// message, so the user text alone does not tell these apart.
		/// </summary>
		[OperationStatusDescription("ERR500", "Activation failed! Please try again in a few minutes.")]
		GenericServerError = -500,
		[OperationStatusDescription("ERR501", "Activation failed! Please try again in a few minutes.")]
		ServerServiceBusIssue = -501,
		[OperationStatusDescription("ERR502", "Activation failed! We are currently experiencing some technical issues and we're investigating the cause." +
											  "Thank you for your patience!")]
		LicenseDataProcessingIssue = -502,
		[OperationStatusDescription("ERR300", "Could not find any active license on server.")]
		LicenseActivationNotFoundOnDeactivation = -300,
		[OperationStatusDescription("ERR503", "Activation failed! Could not connect to the licensing server (or proxy if you're using one). Please retry in a few minutes.")]
		ServerDown = -503,
		[OperationStatusDescription("ERR504", "Activation failed! Could not connect to the licensing server (or proxy if you're using one). Please retry in a few minutes.")]
		ServerTimeout = -504,
		[OperationStatusDescription("ERR505", "Activation failed! Proxy Authentication failed.")]
		ProxyAuthenticationError = -505,
		
		[OperationStatusDescription("ERR700", "Invalid license! The activation Id value does not match.")]
		LicenseActivationIdMismatch = -700,
		
		/// <summary>
		/// Codes from ERR1500 up: an unknown server code, a generic error used by
		/// GenericLicenseException, and serialization and storage failures. Each value is again
		/// minus the number, so ERR2200 is -2200.
		/// </summary>
		[OperationStatusDescription("ERR1500", "Communication to the server failed. Please check your internet connection and retry.")]
		UnknownServerErrorCode = -1500,

		[OperationStatusDescription("ERR1510", "A system error occured. Please restart and try again.")]
		GenericError = -1510,

		[OperationStatusDescription("ERR2000", "An error occured while serializing license data. Please restart the application and try again.")]
		DataSerializationError = -2000,

		[OperationStatusDescription("ERR2100", "An error occured while saving the license data to the persistent storage. ")]
		LicenseFileSaveFailure = -2100,
		[OperationStatusDescription("ERR2200", "An error occured while loading the license data from the persistent storage.")]
		LicenseFileLoadFailure = -2200,
	}
}
