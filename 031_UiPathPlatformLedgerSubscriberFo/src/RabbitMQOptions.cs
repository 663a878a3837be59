namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public class RabbitMQOptions
{
    public static readonly TimeSpan DefaultConnectionTimeout = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Default is Classic.
    /// </summary>
    public RabbitMQQueueType QueueType { get; set; } = RabbitMQQueueType.Classic;
    public string UserName { get; set; }
    public string Password { get; set; }

    /// <summary>
    /// Queue prefix used to create the final queue. A numeric representation of the queue shard is appended as suffix.
    /// </summary>
    public string QueueName { get; set; }

    /// <summary>
    /// Default value is 4.
    /// </summary>
    public int QueuesCountForPartitioning { get; set; } = 4;

    /// <summary>
    /// Exchange prefix used to create the final exchange.
    /// </summary>
    public string ExchangeName { get; set; }
    public bool PersistentQueue { get; set; } = true;
    public string HostUrl { get; set; } = string.Empty;
    public bool ConfirmOnPublish { get; set; } = true;
    public string Version { get; set; } = "1";
    public string VirtualHost { get; set; } = "/";
    public int MaxChannelsPerConnection { get; set; } = 50;
    public TimeSpan ContinuationTimeout { get; set; } = TimeSpan.FromSeconds(20);
    public TimeSpan HandshakeContinuationTimeout { get; set; } = TimeSpan.FromSeconds(10);
    public TimeSpan SocketReadTimeout { get; set; } = DefaultConnectionTimeout;
    public TimeSpan NetworkRecoveryInterval { get; set; } = TimeSpan.FromSeconds(5);
    public TimeSpan RequestedHeartbeat { get; set; } = TimeSpan.FromSeconds(60);
    public ushort RequestedChannelMax { get; set; } = 2047;
    public TimeSpan SocketWriteTimeout { get; set; } = DefaultConnectionTimeout;
    public TimeSpan RequestedConnectionTimeout { get; set; } = DefaultConnectionTimeout;

    /// <summary>
    /// For example, ExchangeName "ledger" with the default Version gives "ledger-v1".
    /// </summary>
    public string FullExchangeName() => this.ExchangeName + "-v" + Version;
}
