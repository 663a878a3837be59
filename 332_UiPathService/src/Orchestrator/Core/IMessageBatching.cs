/*
 * Contract for batching posted messages: Initialize sets the settings and an async batch handler,
 * after which PostMessage queues items.
 */
using System.Threading.Tasks;

namespace UiPath.Service.Orchestrator.Core;

public interface IMessageBatching<T>
{
    void Initialize(IPersistentLogSettings persistentLogSettings, MessageBatchHandler<T> batchHandler);
    void PostMessage(T message);
}

public delegate Task MessageBatchHandler<T>(MessageBatchArguments<T> arguments);
