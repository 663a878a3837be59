/*
 * One recipient; an unset Scope is User, the enum's zero value, despite DefaultValue.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Notification.Common.Domain.Models;
public class Recipient
{
    [Required]
    [DefaultValue(Scope.User)]
    public Scope Scope { get; set; }

    [Required]
    public string Target { get; set; }

}
