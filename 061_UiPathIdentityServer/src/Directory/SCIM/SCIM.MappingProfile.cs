/*
 * Registers AutoMapper maps from SCIM create commands to DirectoryUser and DirectoryGroup. It
 * creates one member rule per entry in the SCIMMappingConfig tables, which are read once when the
 * profile is constructed.
 */
using AutoMapper;
using System.Collections.Generic;
using UiPath.IdentityServer.Directory.SCIM.Commands;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;


namespace UiPath.IdentityServer.Directory.SCIM
{
    public class ScimAttributeMappingProfile : Profile
    {
        public ScimAttributeMappingProfile()
        {
            SCIMMappingConfig mappings = SCIMMappingConfig.GetConfig();

            var CreateUserCommandSCIMFromDirectoryUser = CreateMap<CreateUserCommandSCIM, DirectoryUser>();
            foreach (KeyValuePair<string, string> pair in mappings.DefaultExternalToInternalMappingsUser)
            {
                // Each rule looks up the source property named by the key through reflection at
                // map time; foreach gives every lambda its own pair, so each rule keeps its own
                // key.
                CreateUserCommandSCIMFromDirectoryUser.ForMember(pair.Value, opt => opt.MapFrom(src => src.GetType().GetProperty(pair.Key).GetValue(src, null)));
            }

            var CreateGroupCommandSCIMToDirectoryGroup = CreateMap<CreateGroupCommandSCIM, DirectoryGroup>();
            foreach (KeyValuePair<string, string> pair in mappings.CreateGroupCommandScimToDirectoryEntity)
            {
                CreateGroupCommandSCIMToDirectoryGroup.ForMember(pair.Value, opt => opt.MapFrom(src => src.GetType().GetProperty(pair.Key).GetValue(src, null)));
            }
            // Name also copies DisplayName, so DisplayName "Sales" with ExternalId "g1" yields
            // DisplayName and Name "Sales" and Identifier "g1".
            CreateGroupCommandSCIMToDirectoryGroup.ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName));
        }
    }
}
