/*
 * Single Scope and Target pair, implemented by BasePublicationV1Request.
 */
using Notification.Common.Domain.Models;

namespace Notification.Common.Domain.RequestContracts.Publication;
public interface IPublicationV1Request
{
    Scope Scope { get; set; }

    string Target { get; set; }

}
