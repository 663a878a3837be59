/*
 * Multi-recipient publication; the constructor starts Recipients as an empty list, so Required
 * rejects it only if a caller sets it to null.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Notification.Common.Domain.Models;

namespace Notification.Common.Domain.RequestContracts.Publication;
public class BasePublicationV2Request : BasePublicationRequest,IPublicationV2Request
{
    public BasePublicationV2Request()
    {
        Recipients = new List<Recipient>();
    }

    [Required]
    public IEnumerable<Recipient> Recipients { get; set; }
}
