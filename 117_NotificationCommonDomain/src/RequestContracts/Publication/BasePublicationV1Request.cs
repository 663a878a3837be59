/*
 * Single-recipient publication that adds one Scope and Target, with Scope defaulting to User as
 * the enum's zero value.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using Notification.Common.Domain.Models;

namespace Notification.Common.Domain.RequestContracts.Publication;
public class BasePublicationV1Request : BasePublicationRequest, IPublicationV1Request
{
    [Required]
    [DefaultValue(Scope.User)]
    public Scope Scope { get; set; }

    [Required]
    public string Target { get; set; }
}
