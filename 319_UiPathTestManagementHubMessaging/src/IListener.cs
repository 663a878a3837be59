/*
 * The listener contract that ConsumerService drives, starting it from StartAsync and stopping it
 * from StopAsync; both tokens default to CancellationToken.None.
 */
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Messaging.Abstractions;

public interface IListener
{
    public Task StartConsumingAsync(CancellationToken stoppingCancellationToken = default);
    public Task StopConsumingAsync(CancellationToken stoppingCancellationToken = default);
}
