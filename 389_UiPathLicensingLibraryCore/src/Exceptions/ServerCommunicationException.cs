/*
 * Wraps a failure to reach the license server with status ServerConnectionFailure. It keeps the
 * cause as InnerException and the HTTP request being sent, so callers can log or inspect that
 * request.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization;
using UiPath.Licensing.Library.Core.OperationStatus;

namespace UiPath.Licensing.Library.Core.Exceptions
{
	[Serializable]
	public class ServerCommunicationException : LicenseException
	{
		private const string ExceptionMessage = "License Server comunication failure";

		/// <inheritdoc />
		protected ServerCommunicationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public ServerCommunicationException(
			Exception e, HttpRequestMessage requestMessage) : base(ExceptionMessage, e)
		{
			OperationStatus = Core.OperationStatus.OperationStatus.ServerConnectionFailure;
			RequestMessage = requestMessage;
		}

		/// <summary>
		/// Has a public setter, unlike CustomCommunicationException.Response, which only this
		/// assembly can set.
		/// </summary>
		public HttpRequestMessage RequestMessage { get; set; }
	}
}
