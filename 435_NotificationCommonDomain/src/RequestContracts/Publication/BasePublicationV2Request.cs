/*
 * Multi-recipient publication request. The constructor sets Recipients to an empty list, so it
 * stays non-null until a caller assigns null.
 */
using Notification.Common.Domain.Models;
using System.ComponentModel.DataAnnotations;

namespace Notification.Common.Domain.RequestContracts.Publication;

public class BasePublicationV2Request : BasePublicationRequest, IPublicationV2Request
{
    [Required]
    public IEnumerable<Recipient> Recipients { get; set; }

    public BasePublicationV2Request()
    {
        Recipients = new List<Recipient>();
    }
}
