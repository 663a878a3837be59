/*
 * Header names added to outgoing webhook requests by the executor and the signature handler.
 */
namespace UiPath.WebhookService.ExecutionPipeline
{
	public static class CustomHttpHeaders
	{
		public const string RequestSignature = "X-UIPATH-Signature";

		public const string RetryCount = "X-UIPATH-Retry";
	}
}
