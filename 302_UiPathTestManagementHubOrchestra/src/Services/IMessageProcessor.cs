/*
 * Contract for handling one incoming event wrapper, with a token to stop processing early.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Messaging.Abstractions;

namespace UiPath.TestManagementHub.Orchestrator.Services
{
    public interface IMessageProcessor
    {
        Task ProcessMessage(EventWrapper eventWrapper, CancellationToken cancellationToken);
    }
}
