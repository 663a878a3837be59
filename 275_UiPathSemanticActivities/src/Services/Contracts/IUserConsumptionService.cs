using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// The user's consumption of the semantic server: statistics, and one more unit consumed.
    /// </summary>
    internal interface IUserConsumptionService
    {
        Task<UserConsumptionStatistics> GetStatsAsync(CancellationToken token);

        Task<UserConsumptionDisplayStatistics> GetDisplayStatsAsync(CancellationToken token);

        Task<T> GetAsync<T>(string endpoint, CancellationToken token);

        /// <summary>Consumes one unit; false when the server did not record it.</summary>
        Task<bool> ConsumeAsync(CancellationToken token);
    }
}
