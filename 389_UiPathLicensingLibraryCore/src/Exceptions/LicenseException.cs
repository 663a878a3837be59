/*
 * Abstract base for the licensing exceptions. Each shown subclass sets OperationStatus in its
 * public constructors, so a caught exception maps directly to a status code and its description.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Core.Exceptions
{
	[Serializable]
	public abstract class LicenseException : Exception
	{

		/// <inheritdoc />
		protected LicenseException()
		{
		}

		/// <inheritdoc />
		protected LicenseException(string message) : base(message)
		{
		}

		/// <inheritdoc />
		protected LicenseException(string message, Exception innerException) : base(message, innerException)
		{
		}

		/// <inheritdoc />
		protected LicenseException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		/// <summary>
		/// Only subclasses can assign this. It stays Ok, the enum's zero value, until a subclass
		/// constructor sets it.
		/// </summary>
		public OperationStatus.OperationStatus OperationStatus { get; protected set; }
	}
}
