/*
 * Binds a password reset: password and confirmation are required, capped at 32 characters and must
 * match, with the mismatch message from the Auth_PasswordsDontMatch resource. Both, and the code,
 * are excluded from JSON.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Models.Account
{
    public class ResetPasswordViewModel
    {
        public long? UserId { get; set; }

        [Required]
        [StringLength(32)]
        [DataType(DataType.Password)]
        [JsonIgnore]
        public string Password { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [StringLength(32)]
        [Compare(nameof(Password), ErrorMessageResourceName = "Auth_PasswordsDontMatch", ErrorMessageResourceType = typeof(Resource))]
        [JsonIgnore]
        public string ConfirmPassword { get; set; }

        [JsonIgnore]
        public string Code { get; set; }
    }
}
