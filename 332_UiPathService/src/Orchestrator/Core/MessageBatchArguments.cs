using System;
using System.Collections.Generic;
using System.Threading;
using LiteDB;

namespace UiPath.Service.Orchestrator.Core;

/// <summary>
/// Arguments passed to the batch handler whenever the buffer has any messages.
/// </summary>
/// <typeparam name="T">The type of the log messages.</typeparam>
/// <remarks>
/// <para>
/// IMPORTANT: Don't hold references to this type outside the callback.
/// </para>
/// </remarks>
public sealed class MessageBatchArguments<T>
{
    /// <summary>
    /// The batch of items to process.
    /// </summary>
    public IReadOnlyCollection<T> Batch { get; }

    /// <summary>
    /// The cancellation token that will be set when the pipeline is disposed.
    /// The callback should watch this token and stop processing if it is set.
    /// </summary>
    public CancellationToken Token { get; }

    /// <summary>
    /// Sets which messages in <see cref="Batch"/> were consumed. 
    /// If you don't set this property, no message will be treated as consumed.
    /// </summary>
    public IList<ObjectId> Consumed { get; set; } = Array.Empty<ObjectId>();

    public MessageBatchArguments(IReadOnlyCollection<T> batch, CancellationToken token)
    {
        // The batch is kept as given, not copied.
        Batch = batch;
        Token = token;
    }
}
