/*
 * Contract for a retention job with separate transfer and process steps, each cancellable.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Orchestrator.Retention;

public interface IRetentionJob
{
    Task TransferAsync(CancellationToken cancellationToken);

    Task ProcessAsync(CancellationToken cancellationToken);
}
