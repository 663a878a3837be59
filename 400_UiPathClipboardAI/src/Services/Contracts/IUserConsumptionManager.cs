/*
 * Tracks usage consumption. It names the current operation, starts an operation, consumes, checks
 * whether consumption is allowed, and loads display statistics. Every async call takes a
 * cancellation token.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.ClipboardAI.Services.Contracts
{
    [ExcludeFromCodeCoverage]
    internal interface IUserConsumptionManager
    {
        string GetCurrentOperation();

        Task<bool> StartOperationAsync(CancellationToken token);

        Task<bool> ConsumeAsync(CancellationToken token);

        Task<bool> CanConsumeAsync(CancellationToken token);

        Task<UserConsumptionDisplayStatistics> GetDisplayStatsAsync(CancellationToken token);
    }
}
