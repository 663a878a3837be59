/*
 * Binds a login form; username or email is required and capped at 256 characters, while the
 * password uses RequiredAllowWhiteSpace instead of Required.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Orchestrator.Application.Attributes;

namespace UiPath.Orchestrator.Models.Account
{
    public class LoginViewModel
    {
        public string TenancyName { get; set; }

        [Required]
        [StringLength(256)]
        public string UsernameOrEmailAddress { get; set; }

        [RequiredAllowWhiteSpace]
        public string Password { get; set; }

        public bool RememberMe { get; set; }
    }
}
