using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Models
{
    /// <summary>
    /// The user, the reset code sent in the e-mail and the new password.
    /// </summary>
    public class ResetPasswordModel
    {
        [Required]
        public Guid UserId { get; set; }

        [Required]
        public string Code { get; set; }

        [Required]
        public string Password { get; set; }
    }
}
