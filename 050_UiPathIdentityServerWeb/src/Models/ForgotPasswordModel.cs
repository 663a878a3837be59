/*
 * Form input for a password reset: username or email, plus tenant, both required.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Models
{
    public class ForgotPasswordModel
    {
        [Required]
        public string UsernameOrEmail { get; set; }

        [Required]
        public string Tenant { get; set; }
    }
}
