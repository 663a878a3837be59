/*
 * JSON error body from the server. Every field is kept as a string, including status, so ErrorCode
 * can carry text codes like the ServerErrorCode names that also head the OperationStatus
 * descriptions.
 */
using Newtonsoft.Json;

namespace UiPath.Licensing.Library.Core.Models
{
	internal class ServerResponse
	{
		[JsonProperty(PropertyName = "timestamp")]
		public string Timestamp { get; set; }

		[JsonProperty(PropertyName = "status")]
		public string Status { get; set; }

		[JsonProperty(PropertyName = "error")]
		public string Error { get; set; }

		[JsonProperty(PropertyName = "message")]
		public string Message { get; set; }

		[JsonProperty(PropertyName = "path")]
		public string Path { get; set; }

		[JsonProperty(PropertyName = "traceId")]
		public string TraceId { get; set; }

		[JsonProperty(PropertyName = "reason")]
		public string Reason { get; set; }

		[JsonProperty(PropertyName = "errorCode")]
		public string ErrorCode { get; set; }
	}
}
