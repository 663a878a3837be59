/*
 * Single-recipient part of a request: one scope plus a target string.
 */
using Notification.Common.Domain.Models;

namespace Notification.Common.Domain.RequestContracts.Publication;

public interface IPublicationV1Request
{
    Scope Scope { get; set; }

    string Target { get; set; }
}
