using System;
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Models
{
    /// <summary>
    /// The user and the confirmation code sent in the e-mail.
    /// </summary>
    public class ConfirmEmailModel
    {
        [Required]
        public Guid UserId { get; set; }

        [Required]
        public string Code { get; set; }
    }
}
