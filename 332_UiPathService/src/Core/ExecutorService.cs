using UiPath.Models;

namespace UiPath.Service.Core
{
    /// <summary>
    /// The service's endpoint that executors connect to; the service calls them back through
    /// IExecutorContractCallback.
    /// </summary>
    public sealed class ExecutorService : IExecutorContract
    {
    }
}
