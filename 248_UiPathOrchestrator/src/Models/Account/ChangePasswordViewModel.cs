/*
 * Binds a change-password request; both passwords are required, capped at 32 characters and
 * excluded from JSON by JsonIgnore.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.Models.Account
{
    public class ChangePasswordViewModel
    {
        public long UserId { get; set; }

        [Required]
        [JsonIgnore]
        [StringLength(32)]
        public string CurrentPassword { get; set; }

        [Required]
        [JsonIgnore]
        [StringLength(32)]
        public string NewPassword { get; set; }
    }
}
