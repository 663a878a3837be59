/*
 * Validates a prohibit-permission request: UserId must be at least 1 and PermissionName is
 * required.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.Orchestrator.Application.Users.Dto
{
    public class ProhibitPermissionInput
    {
        [Range(1, long.MaxValue)]
        public int UserId { get; set; }

        [Required]
        public string PermissionName { get; set; }
    }
}
