using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Models
{
    /// <summary>
    /// The user, the current password and the new one.
    /// </summary>
    public class ChangePasswordModel
    {
        [Required]
        public Guid UserId { get; set; }

        [Required]
        public string OldPassword { get; set; }

        [Required]
        public string NewPassword { get; set; }
    }
}
