using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>Timed waits, behind an interface so that callers that poll can be driven without real delays.</summary>
    public interface ITaskService
    {
        Task Delay(int millisecondsDelay, CancellationToken ct);
    }
}
