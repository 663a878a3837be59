/*
 * Exception raised when the RabbitMQ broker cannot be reached; it wraps the library's
 * unreachable-broker error as its inner exception.
 */
using RabbitMQ.Client.Exceptions;

namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.RabbitMQ;

public class ForwarderConnectionException : Exception
{
    public ForwarderConnectionException(string message, BrokerUnreachableException ex) : base(message, ex) { }
}
