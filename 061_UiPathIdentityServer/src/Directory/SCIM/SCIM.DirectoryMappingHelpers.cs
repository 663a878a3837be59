/*
 * Converts the stored ApplicationUser entity, which represents both users and groups, into
 * directory contracts and SCIM response DTOs. Each method reads only the entity it is given and
 * builds a new object; nothing is saved or shared between calls.
 */
using System;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.SCIM;
using UiPath.IdentityServer.Directory.SCIM.Commands;
using UiPath.IdentityServer.Infrastructure.Data.Entities;

namespace UiPath.IdentityServer.Directory.SCIM 
{
    public static class SCIMDirectoryMappingsHelpers
    {
        public static DirectoryUser ToDirectoryUser(ApplicationUser user)
        {
            // A non-empty DirectoryId marks an externally sourced account. For such accounts the
            // name prefers DirectoryUsername and falls back to UserName only when it is null, not
            // when it is empty. For example, DirectoryId "x" with DirectoryUsername null and
            // UserName "jdoe" gives "jdoe".
            bool isUserExternal = !String.IsNullOrEmpty(user.DirectoryId);
            var directoryUser = new DirectoryUser
            {
                Identifier = user.Id.ToString(),
                Name = (isUserExternal ? user.DirectoryUsername : null) ?? user.UserName,
                DisplayName = user.DisplayName,
                FirstName = user.Name,
                LastName = user.Surname,
                Email = user.Email,
                JobTitle = user.JobTitle,
                Department = user.Department,
                City = user.City,
                CompanyName = user.CompanyName
            };

            return directoryUser;
        }

        public static DirectoryGroup ToDirectoryGroup(ApplicationUser user)
        {
            bool isUserExternal = !String.IsNullOrEmpty(user.DirectoryId);
            // Unlike ToDirectoryUser, this turns a null Email into an empty string.
            var directoryGroup = new DirectoryGroup
            {
                Identifier = user.Id.ToString(),
                Name = (isUserExternal ? user.DirectoryUsername : null) ?? user.UserName,
                DisplayName = user.DisplayName,
                Email = user.Email ?? string.Empty
            };

            return directoryGroup;
        }

        public static SCIMUserDTO ToScimUserDTO(ApplicationUser user)
        {
            // Emails and Meta.ResourceType are not set, so Emails stays null. Created and
            // LastModified use plain ToString, so their text follows that type's default
            // formatting.
            return new SCIMUserDTO
            {
                Active = user.IsActive,
                Id = user.Id.ToString(),
                UserName = user.UserName,
                ExternalId = user.DirectoryId,
                Meta =
                {
                    Created = user.CreationTime.ToString(),
                    LastModified = user.LastModificationTime.ToString()
                },
                Name =
                {
                    GivenName = user.Name,
                    FamilyName = user.Surname
                }
            };
        }

        public static SCIMGroupDTO ToScimGroupDTO(ApplicationUser user)
        {
            // Members stays the empty list from the constructor, and ExternalId takes DirectoryId,
            // which is null or empty for internal groups.
            return new SCIMGroupDTO
            {
                Id = user.Id.ToString(),
                ExternalId = user.DirectoryId,
                DisplayName = user.DisplayName,
                Meta =
                {
                    Created = user.CreationTime.ToString(),
                    LastModified = user.LastModificationTime.ToString()
                }
            };
        }
    }
}
