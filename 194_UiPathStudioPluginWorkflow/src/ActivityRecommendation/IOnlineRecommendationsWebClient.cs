/*
 * Contract for sending a request object and getting back a typed response that can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.ActivityRecommendation
{
    internal interface IOnlineRecommendationsWebClient
    {
        Task<T> RequestResponse<T>(object requestData, CancellationToken ct);
    }
}
