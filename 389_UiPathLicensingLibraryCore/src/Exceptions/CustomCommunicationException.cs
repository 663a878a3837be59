/*
 * Exception for an error answer from the license server. It keeps the HTTP response, and the
 * caller chooses the OperationStatus instead of the class fixing one. Every instance has the same
 * fixed message.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization;

namespace UiPath.Licensing.Library.Core.Exceptions
{
	[Serializable]
	public class CustomCommunicationException : LicenseException
	{
		private const string ExceptionMessage = "License Server error";
		public HttpResponseMessage Response { get; internal set; }

		/// <inheritdoc />
		protected CustomCommunicationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public CustomCommunicationException(
			Core.OperationStatus.OperationStatus operationStatus,
			HttpResponseMessage response)
			: base(ExceptionMessage)
		{
			Response = response;
			OperationStatus = operationStatus;
		}

		/// <summary>
		/// Works like the two-argument constructor and also keeps the underlying exception as
		/// InnerException.
		/// </summary>
		public CustomCommunicationException(
			Core.OperationStatus.OperationStatus op,
			HttpResponseMessage response,
			Exception e)
			: base(ExceptionMessage, e)
		{
			Response = response;
			OperationStatus = op;
		}
	}
}
