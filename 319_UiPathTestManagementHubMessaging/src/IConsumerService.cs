/*
 * The start and stop contract that ConsumerService implements, with each method taking a
 * cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Messaging.Abstractions;

public interface IConsumerService
{
    public Task StartAsync(CancellationToken token);
    public Task StopAsync(CancellationToken token);
}
