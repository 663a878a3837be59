/*
 * Answers one poll request from a legacy client by waiting on the MessageBus topic named by the
 * connection's license key. If the bus already holds a message newer than the client's cursor, a
 * notification frame is written at once. Otherwise the request stays open and a space is flushed
 * each keep-alive interval. The wait ends on a new message, a randomised poll timeout, client
 * disconnect or application shutdown, and the final frame carries the bus's latest id as the next
 * cursor unless a keep-alive write failed.
 */
using System.IO.Pipelines;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Options;

namespace UiPath.Orchestrator.Web.SignalR.BackwardsCompatibility;

internal sealed class LongPollingTransport
{
    private readonly AspNetSignalRCompatibilityOptions _options;
    private readonly MessageBus _messageBus;
    private readonly CancellationToken _stopping;

    public LongPollingTransport(MessageBus messageBus, IOptions<AspNetSignalRCompatibilityOptions> options, CancellationToken applicationStopping)
    {
        _messageBus = messageBus;
        _options = options.Value;
        _stopping = applicationStopping;
    }

    public Task ProcessAsync(HttpContext context, ConnectionToken connectionToken, long lastMessageId)
    {
        // Fast-path: If we have a new message available
        var vtask = _messageBus.ReadAsync(connectionToken.LicenseKey, lastMessageId, _options.LongPollingTimeout);
        // When ReadAsync has already completed, a newer message exists and the notification is
        // written without awaiting.
        if (!vtask.IsCompletedSuccessfully)
        {
            return ProcessWithLongPollingAsync(context, connectionToken, vtask.AsTask());
        }

        // The cursor written is the bus-wide latest id, so the client's next poll starts after
        // every message published so far.
        ClientInvocationMessage.Write(context.Response.BodyWriter, _messageBus.LastMessageId, connectionToken.LicenseKey);
        return Task.CompletedTask;
    }

    private static ValueTask<FlushResult> KeepAliveAsync(PipeWriter writer)
    {
        // A lone space is whitespace that a JSON parser skips ahead of the final frame, and
        // flushing sends it so the connection carries traffic.
        writer.GetSpan(1)[0] = (byte)' ';
        writer.Advance(1);
        return writer.FlushAsync();
    }

    private async Task ProcessWithLongPollingAsync(HttpContext context, ConnectionToken connectionToken, Task<long> nextMessageTask)
    {
        // Poll timeout incorporates the long poll period
        using var pollTimeout = new CancellationTokenSource(GetPollTimeout());

        // The linked token fires on whichever comes first: shutdown, client disconnect or the poll
        // timeout.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(_stopping, context.RequestAborted, pollTimeout.Token);

        var notificationAvailable = false;
        while (!cts.IsCancellationRequested)
        {
            // WhenAny does not throw when the delay is cancelled; the loop condition then ends the
            // wait.
            await Task.WhenAny(nextMessageTask, Task.Delay(_options.KeepAliveTimeout, cts.Token));

            if (nextMessageTask.IsCompletedSuccessfully)
            {
                // Stop the poll timeout.
                pollTimeout.Cancel();

                notificationAvailable = true;

                break;
            }

            // No message yet, so write a space to keep the connection alive.
            if (!cts.IsCancellationRequested)
            {
                try
                {
                    await KeepAliveAsync(context.Response.BodyWriter);
                }
                catch (Exception)
                {
                    // A failed keep-alive write ends the request without writing a final frame.
                    return;
                }
            }
        }

        // After a timeout, disconnect or shutdown, the topic is null, so a keep-alive frame is
        // written instead of a notification.
        var notificationTopic = notificationAvailable ? connectionToken.LicenseKey : null;
        ClientInvocationMessage.Write(context.Response.BodyWriter, _messageBus.LastMessageId, notificationTopic);
    }

    private TimeSpan GetPollTimeout()
    {
        // A zero or negative deviation disables randomisation, and this check also prevents a
        // modulo by zero ticks.
        if (_options.LongPollingTimeoutDeviation <= TimeSpan.Zero)
        {
            return _options.LongPollingTimeout;
        }

        Span<byte> bytes = stackalloc byte[sizeof(long)];
        RandomNumberGenerator.Fill(bytes);
        // The random long modulo the deviation keeps its sign, so the offset lies strictly between
        // minus and plus the deviation; with the defaults of 88 s and 10 s, each poll lasts
        // between 78 and 98 seconds.
        var deviation = TimeSpan.FromTicks(BitConverter.ToInt64(bytes) % _options.LongPollingTimeoutDeviation.Ticks);

        return _options.LongPollingTimeout + deviation;
    }
}
