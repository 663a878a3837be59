/*
 * Holds an identity user's profile: ids, names, email and its confirmation flag, creation and
 * activity timestamps, and the Guids of the user's groups.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity
{
    using System;
    using System.Text.Json.Serialization;

    public class IdentityUserDto
    {
        public Guid Id { get; set; }

        public string UserName { get; set; }

        public string Email { get; set; }

        public bool EmailConfirmed { get; set; }

        public string Name { get; set; }

        public string Surname { get; set; }

        public DateTime CreationTime { get; set; }

        /// <summary>
        /// This and LastLoginTime are nullable, so either can be absent, while CreationTime is
        /// always set.
        /// </summary>
        public DateTime? LastModificationTime { get; set; }

        public DateTime? LastLoginTime { get; set; }

        public Guid[] GroupIDs { get; set; }

        public long LegacyId { get; set; }
    }
}
