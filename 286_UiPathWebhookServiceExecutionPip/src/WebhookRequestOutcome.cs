/*
 * Final result of one subscriber delivery, mapped from the Polly outcome by the store extension.
 */
namespace UiPath.WebhookService.ExecutionPipeline
{
	public enum WebhookRequestOutcome
	{
		/// <summary>
		/// At least one attempt was successful (HTTP 200 response).
		/// </summary>
		Successful,

		/// <summary>
		/// All attempts were failed by unsuccessful HTTP responses.
		/// </summary>
		Failed,

		/// <summary>
		/// Set when the final exception is a BrokenCircuitException.
		/// </summary>
		Dropped,

		/// <summary>
		/// Attempting to send failed since <see cref="WebhookServiceConfig.MaxQueuedRequests"/> was reached.
		/// </summary>
		Throttled,
	}
}
