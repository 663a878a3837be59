using System;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Service.Core
{
    /// <summary>
    /// A message handed to the handlers registered with the dispatcher for its exact type.
    /// </summary>
    public interface IMessage
    {
    }

    public interface IValueMessage<TValue> : IMessage
    {
        TValue Value { get; }
    }

    /// <summary>
    /// A message whose handlers answer through Response.
    /// </summary>
    public interface IResponseMessage<TResponse> : IMessage
    {
        TResponse Response { get; set; }
    }

    /// <summary>
    /// Runs message handlers and queued work on the service's one processing thread.
    /// </summary>
    public interface IMessageDispatcher
    {
        bool InlineExecution { get; }
        TaskScheduler Scheduler { get; }
        CancellationToken ShutdownToken { get; }
        bool OnProcessingThread();
        void Shutdown();
        bool RegisterHandler(object handlerObject);
        bool UnregisterHandler(object handlerObject);
        Task DispatchMessage(IMessage message, CancellationToken messageCt = default);
        Task Run(Func<Task> func);
        Task<T> Run<T>(Func<Task<T>> func);
        Task Run(Action func);
        Task<T> Run<T>(Func<T> func);
    }
}
