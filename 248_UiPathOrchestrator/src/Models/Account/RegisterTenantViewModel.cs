/*
 * Binds tenant registration input: tenancy name, name and surname are required up to 64
 * characters, and the email is required, format-checked and capped at 256. The password is
 * optional, capped at 32 and never serialized.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.Models.Account
{
    public class RegisterTenantViewModel
    {
        [Required]
        [StringLength(64)]
        public string TenancyName { get; set; }

        [Required]
        [StringLength(64)]
        public string Name { get; set; }

        [Required]
        [StringLength(64)]
        public string Surname { get; set; }

        [Required]
        [StringLength(256)]
        [EmailAddress]
        public string EmailAddress { get; set; }

        [JsonIgnore]
        [StringLength(32)]
        public string Password { get; set; }

        public bool TermsAndConditionsAccepted { get; set; }

        public string RegistrationType { get; set; }
    }
}
