/*
 * Identifies a user by an optional tenancy name and a required username or email.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.Orchestrator.Models.Account
{
    public class UserIdentityViewModel
    {
        public string TenancyName { get; set; }

        [Required]
        public string UsernameOrEmailAddress { get; set; }
    }
}
