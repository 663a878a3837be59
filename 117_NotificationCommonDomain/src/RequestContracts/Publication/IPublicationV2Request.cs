/*
 * Recipient list contract, implemented by BasePublicationV2Request with an empty list as its
 * default.
 */
using System.Collections.Generic;
using Notification.Common.Domain.Models;

namespace Notification.Common.Domain.RequestContracts.Publication;
public interface IPublicationV2Request
{
    IEnumerable<Recipient> Recipients { get; set; }

}
