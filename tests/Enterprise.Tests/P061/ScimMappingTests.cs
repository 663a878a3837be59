using System;
using AutoMapper;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Directory.SCIM;
using UiPath.IdentityServer.Directory.SCIM.Commands;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Xunit;

namespace Enterprise.Tests.P061
{
    public class ScimMappingTests
    {
        [Fact]
        public void Create_commands_map_to_directory_entities_through_the_profile()
        {
            var mapper = new MapperConfiguration(mc => mc.AddProfile<ScimAttributeMappingProfile>()).CreateMapper();

            var user = mapper.Map<DirectoryUser>(new CreateUserCommandSCIM { ExternalId = "ext-1", UserName = "ana" });
            var group = mapper.Map<DirectoryGroup>(new CreateGroupCommandSCIM { ExternalId = "g-1", DisplayName = "Admins" });

            Assert.Equal("ext-1", user.Identifier);
            Assert.Equal("ana", user.Name);
            Assert.Equal("g-1", group.Identifier);
            Assert.Equal("Admins", group.Name);
            Assert.Equal("Admins", group.DisplayName);
        }

        [Fact]
        public void Stored_user_becomes_directory_and_scim_records_with_external_name_first()
        {
            var stored = new ApplicationUser
            {
                Id = Guid.NewGuid(), UserName = "local", DirectoryId = "ext-1", DirectoryUsername = "ana@corp",
                Name = "Ana", Surname = "Pop", Email = "ana@corp", IsActive = true
            };

            var directoryUser = SCIMDirectoryMappingsHelpers.ToDirectoryUser(stored);
            var scimUser = SCIMDirectoryMappingsHelpers.ToScimUserDTO(stored);

            Assert.Equal("ana@corp", directoryUser.Name);
            Assert.Equal("Ana Pop", directoryUser.DisplayName);
            Assert.Equal(stored.Id.ToString(), scimUser.Id);
            Assert.Equal("ext-1", scimUser.ExternalId);
            Assert.True(scimUser.Active);
            Assert.Equal("Ana", scimUser.Name.GivenName);

            stored.DirectoryId = null;
            Assert.Equal("local", SCIMDirectoryMappingsHelpers.ToDirectoryGroup(stored).Name);
        }

        [Theory]
        [InlineData("userName eq \"ana\"", "userName", "ana")]
        [InlineData("userName sw ana", null, null)]
        [InlineData(null, null, null)]
        public void Filter_is_split_at_eq(string filter, string field, string value)
        {
            SCIMHelperMethods.ParseFilter(filter, out var filterField, out var filterValue);

            Assert.Equal(field, filterField);
            Assert.Equal(value, filterValue);
        }
    }
}
