global using Microsoft.Extensions.Logging;
global using Microsoft.Extensions.Options;
global using System.Collections.Concurrent;
global using UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;
