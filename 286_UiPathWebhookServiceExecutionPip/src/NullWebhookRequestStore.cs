/*
 * Stores no requests; it only counts them by outcome with interlocked increments, so concurrent
 * calls are each counted and reads see whole 64-bit values.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public sealed class NullWebhookRequestStore : IWebhookRequestStore
	{

		private long _successfulRequests = 0;
		private long _failedRequests = 0;
		private long _throttledRequests = 0;
		private long _droppedRequests = 0;

		public long SuccessfulRequests => Interlocked.Read(ref _successfulRequests);
		public long FailedRequests => Interlocked.Read(ref _failedRequests);
		public long ThrottledRequests => Interlocked.Read(ref _throttledRequests);
		public long DroppedRequests => Interlocked.Read(ref _droppedRequests);


		public Task AppendAsync(WebhookRequest request)
		{
			Interlocked.Increment(ref GetCounter(request.Outcome));
			return Task.CompletedTask;
		}

		/// <summary>
		/// Returns a reference to the matching field so AppendAsync can increment it atomically in
		/// place; any outcome other than Successful, Dropped or Throttled counts as failed.
		/// </summary>
		private ref long GetCounter(WebhookRequestOutcome outcome)
		{
			switch (outcome)
			{
				case WebhookRequestOutcome.Successful:
					return ref _successfulRequests;
				case WebhookRequestOutcome.Dropped:
					return ref _droppedRequests;
				case WebhookRequestOutcome.Throttled:
					return ref _throttledRequests;
				default:
					return ref _failedRequests;
			}
		}
	}
}
