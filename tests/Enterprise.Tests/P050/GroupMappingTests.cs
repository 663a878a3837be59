using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using UiPath.IdentityServer.Application.Directory.Local;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Extensions.Configuration;
using Xunit;

namespace Enterprise.Tests.P050
{
    /// <summary>
    /// The program's mapping of a group for the group endpoints: its members become directory
    /// users under the directory settings that the controller hands to the mapping.
    /// </summary>
    public class GroupMappingTests
    {
        private static IMapper Mapper()
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddAndConfigureAutoMapper();
            return services.BuildServiceProvider().GetRequiredService<IMapper>();
        }

        private static Group GroupWith(Guid id, ApplicationUser member) => new Group
        {
            Id = id,
            Name = "Analysts",
            UserMembers = new List<UserGroup> { new UserGroup { UserId = member.Id, GroupId = id, User = member } }
        };

        [Fact]
        public void GroupMembers_FollowTheDirectorySettings_AndWellKnownGroupsAreBuiltIn()
        {
            var mapper = Mapper();
            var ann = new ApplicationUser { Id = Guid.NewGuid(), UserName = "ann", Email = "ann@corp.test", Name = "Ann", Surname = "Lee" };

            var byUserName = mapper.Map<GroupDto>(GroupWith(Guid.NewGuid(), ann),
                opts => LocalDirectoryMappings.DirectoryEntityMap(opts, false, "corp"));
            var member = Assert.IsType<DirectoryUser>(byUserName.Members.Single());
            Assert.Equal("ann", member.Name);
            Assert.Equal("corp", member.Source);
            Assert.Equal(ann.Id.ToString(), member.Identifier);
            Assert.Equal(GroupType.Custom, byUserName.Type);

            var everyoneId = Constants.WellKnownGroupIds[Constants.WellKnownGroups.Everyone];
            var byEmail = mapper.Map<GroupDto>(GroupWith(everyoneId, ann),
                opts => LocalDirectoryMappings.DirectoryEntityMap(opts, true, "local"));
            Assert.Equal("ann@corp.test", byEmail.Members.Single().Name);
            Assert.Equal(GroupType.BuiltIn, byEmail.Type);
        }
    }
}
