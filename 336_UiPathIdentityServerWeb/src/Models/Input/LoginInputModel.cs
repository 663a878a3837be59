using System.ComponentModel.DataAnnotations;

namespace UiPath.IdentityServer.Web.Models.Input
{
    public class LoginInputModel
    {
        public string Tenant { get; set; }

        /// <summary>
        /// Model validation fails when this or Password is missing; Tenant is optional.
        /// </summary>
        [Required]
        public string UsernameOrEmail { get; set; }

        /// <summary>
        /// Gets and sets the user's password.
        /// </summary>
        [Required]
        public string Password { get; set; }

        /// <summary>
        /// Gets and sets if the users wants to be remembered.
        /// </summary>
        public bool RememberLogin { get; set; }
    }
}
