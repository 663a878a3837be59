using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Extensions;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Subscribers;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Core;

/// <summary>
/// A SQL ledger subscriber, configured from <see cref="LedgerSubscriberSqlConfiguration"/> with the topics
/// that the topic factory gives for its component id, that hands each batch it reads to the
/// <see cref="Forwarder"/> set by the derived class. The messages whose ledger ids the forwarder returns are
/// completed; the others stay pending, so the subscriber reads them again.
/// </summary>
public abstract class LedgerSqlSubscriberForwarderBase : ILedgerSubscriberForwarder, IDisposable
{
    private readonly LedgerSubscriberSql _subscriber;
    private readonly LedgerSubscriberSqlConfiguration _configuration;

    protected LedgerSqlSubscriberForwarderBase(
        ILoggerFactory loggerFactory,
        ILedgerSqlManager ledgerSqlManager,
        IOptions<LedgerSubscriberSqlConfiguration> ledgerSubscriberConfiguration,
        ILedgerTopicFactory ledgerTopicFactory)
    {
        _configuration = ledgerSubscriberConfiguration.Value;
        _subscriber = new LedgerSubscriberSql(ledgerSqlManager, loggerFactory.CreateLogger<LedgerSubscriberSql>());
        _subscriber.BatchSubscribe(ledgerTopicFactory.Create(_configuration.ComponentId), ForwardAsync);
    }

    /// <summary>
    /// The target system's forwarder.
    /// </summary>
    protected ILedgerForwarder Forwarder { get; set; }

    public virtual async Task<LedgerTaskStatus> StartAsync(CancellationToken cancellationToken)
    {
        await Forwarder.StartAsync(cancellationToken);
        return await _subscriber.StartWithOptionsAsync(_configuration, cancellationToken);
    }

    public virtual async Task<LedgerTaskStatus> StopAsync(CancellationToken cancellationToken)
    {
        var status = await _subscriber.StopAsync(cancellationToken);
        await Forwarder.StopAsync(cancellationToken);
        return status;
    }

    public void Dispose() => _subscriber.Dispose();

    private async Task ForwardAsync(IEnumerable<LedgerMessage> ledgerMessages, CancellationToken cancellationToken)
    {
        var sentLedgerIds = new HashSet<long>(await Forwarder.SendMessagesAsync(ledgerMessages, cancellationToken));
        foreach (var message in ledgerMessages.Where(m => sentLedgerIds.Contains(m.Entity.LedgerId)))
        {
            message.Complete();
        }
    }
}
