/*
 * Exception for a missing local license; it derives from NoUserSessionException, so handlers for
 * that type also catch it.
 */
using System;

namespace UiPath.Service.Orchestrator.Core
{
	public class NoLocalLicenseException : NoUserSessionException
	{
		public NoLocalLicenseException() : this(Service.Core.Properties.Resources.Robot_LocalLicenseMissing)
		{ }

		public NoLocalLicenseException(string message) : base(message)
		{ }

		public NoLocalLicenseException(string message, Exception innerException) : base(message, innerException)
		{ }
	}
}
