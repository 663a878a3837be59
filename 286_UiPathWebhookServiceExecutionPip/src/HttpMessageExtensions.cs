/*
 * Reports a response as transient when its status is 500 or above, or 408 Request Timeout.
 */
using System.Net;
using System.Net.Http;

namespace UiPath.WebhookService.ExecutionPipeline
{
	public static class HttpMessageExtensions
	{
		public static bool IsTransientHttpError(this HttpResponseMessage resp)
		{
			return (int)resp.StatusCode >= (int)HttpStatusCode.InternalServerError
				|| (int)resp.StatusCode == (int)HttpStatusCode.RequestTimeout;
		}
	}
}
