/*
 * Single-recipient publication request that adds one Scope and one Target to the base fields.
 * Scope starts as User.
 */
using Notification.Common.Domain.Models;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Notification.Common.Domain.RequestContracts.Publication;

public class BasePublicationV1Request : BasePublicationRequest, IPublicationV1Request
{  
    [Required]
    [DefaultValue(Scope.User)]
    public Scope Scope { get; set; } = Scope.User;

    [Required]
    public string Target { get; set; }

    public BasePublicationV1Request()
    { }
}
