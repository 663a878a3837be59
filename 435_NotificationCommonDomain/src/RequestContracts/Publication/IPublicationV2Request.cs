/*
 * Multi-recipient part of a request: a sequence of Recipient entries.
 */
using Notification.Common.Domain.Models;

namespace Notification.Common.Domain.RequestContracts.Publication;

public interface IPublicationV2Request
{ 
    IEnumerable<Recipient> Recipients { get; set; }
}
