/*
 * One addressee of a publication, made of a scope and a target. An unset Scope is 0, which is
 * User.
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
