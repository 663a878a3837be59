/*
 * Turns a Polly policy result into a WebhookRequest, classifies its outcome, saves it to the store
 * and returns it.
 */
using System.Net.Http;
using System.Threading.Tasks;

using Polly.Bulkhead;
using Polly.CircuitBreaker;

using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	internal static class WebhookRequestStoreExtensions
	{
		public static async Task<WebhookRequest> AppendAsync(this IWebhookRequestStore store,
			IWebhookSubscriber subscriber,
			HttpRequestMessage request,
			Polly.PolicyResult<HttpResponseMessage> result)
		{
			// Response falls back to FinalHandledResult, so a delivery that ended on a retried
			// status keeps its last response.
			var wreq = new WebhookRequest(subscriber, request) { Response = result.Result ?? result.FinalHandledResult, Exception = result.FinalException };

			// Guarded cases go first because the plain Failure case would catch them all. A final
			// transient status with no exception is a Failure with no exception type, so it maps
			// to Failed.
			switch (result.Outcome)
			{
				case Polly.OutcomeType.Successful:
					wreq.Outcome = WebhookRequestOutcome.Successful;
					break;
				case Polly.OutcomeType.Failure when result.FinalException is BulkheadRejectedException:
					wreq.Outcome = WebhookRequestOutcome.Throttled;
					break;
				case Polly.OutcomeType.Failure when result.FinalException is BrokenCircuitException:
					wreq.Outcome = WebhookRequestOutcome.Dropped;
					break;
				case Polly.OutcomeType.Failure:
				default:
					wreq.Outcome = WebhookRequestOutcome.Failed;
					break;
			}

			// The record is saved before it is returned, so a store error propagates to the caller
			// and fails the whole event.
			await store.AppendAsync(wreq);
			return wreq;
		}
	}
}
