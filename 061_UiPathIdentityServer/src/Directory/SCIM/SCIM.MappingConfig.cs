/*
 * Builds the name tables that drive SCIM attribute mapping; each dictionary maps a source
 * attribute name or SCIM path to a directory entity property name. GetConfig returns a fresh
 * instance on each call. ScimAttributeMappingProfile reads the create tables through reflection,
 * so their keys must match source property names exactly.
 */
using AutoMapper;
using AutoMapper.Configuration;
using System;
using System.Collections.Generic;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.SCIM.Commands;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Type = System.Type;

namespace UiPath.IdentityServer.Directory.SCIM 
{
    public class SCIMMappingConfig
    {
        public Dictionary<string, string> DefaultExternalToInternalMappingsUser { get; set; }
        /// <summary>
        /// Keys are PATCH paths in SCIM form, including sub-attributes and a filtered emails path;
        /// name.formatted and DisplayName both map to DisplayName.
        /// </summary>
        public Dictionary<string, string> UpdateUserOperationScimToDirectoryEntity { get; set; }
        /// <summary>
        /// ExternalId maps to Identifier, so a group's external id becomes the identifier of the
        /// created DirectoryGroup.
        /// </summary>
        public Dictionary<string, string> CreateGroupCommandScimToDirectoryEntity { get; set; }
        /// <summary>
        /// GetConfig does not set this table, so it stays null.
        /// </summary>
        public Dictionary<string, string> ApplicationUserToSCIMGroupDTO { get; set; }

        public static SCIMMappingConfig GetConfig()
        {
            SCIMMappingConfig config = new SCIMMappingConfig
            {
                DefaultExternalToInternalMappingsUser = new Dictionary<string, string>
                {
                    {nameof(CreateUserCommandSCIM.ExternalId), nameof(DirectoryUser.Identifier)},
                    {nameof(CreateUserCommandSCIM.UserName), nameof(DirectoryUser.Name)},
                    {"DisplayName", nameof(DirectoryUser.DisplayName)},
                },
                UpdateUserOperationScimToDirectoryEntity = new Dictionary<string, string>
                {
                    {nameof(SCIMUserDTO.UserName), nameof(DirectoryUser.Name)},
                    {"DisplayName", nameof(DirectoryUser.DisplayName)},
                    {nameof(SCIMUserDTO.Active), nameof(DirectoryUser.IsActive)},
                    {"name.givenName", nameof(DirectoryUser.FirstName)},
                    {"name.familyName", nameof(DirectoryUser.LastName)},
                    {"name.formatted", nameof(DirectoryUser.DisplayName)},
                    {"emails[type eq \"work\"].value", nameof(DirectoryUser.Email)},
                },
                CreateGroupCommandScimToDirectoryEntity = new Dictionary<string, string>
                {
                    {nameof(CreateGroupCommandSCIM.DisplayName), nameof(DirectoryGroup.DisplayName)},
                    {nameof(CreateGroupCommandSCIM.ExternalId), nameof(DirectoryGroup.Identifier)},
                }
            };
            return config;
        }
    }
}
