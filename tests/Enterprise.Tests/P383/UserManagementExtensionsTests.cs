using UiPath.Platform.Rbac.Enums;
using UiPath.TestManagementHub.UserManagement.Abstractions.Extensions;
using Xunit;

namespace Enterprise.Tests.P383;

public class UserManagementExtensionsTests
{
    [Fact]
    public void ToTmUserType_SplitsGroupsFromUsers_AndLocalFromDirectory()
    {
        Assert.Null(IdentityObjectType.DirectoryGroup.ToTmUserType(" "));
        Assert.Equal(IdentityObjectType.LocalGroup, IdentityObjectType.LocalGroup.ToTmUserType("Local"));
        Assert.Equal(IdentityObjectType.DirectoryGroup, IdentityObjectType.DirectoryGroup.ToTmUserType("aad"));
        Assert.Equal(IdentityObjectType.User, IdentityObjectType.RobotAccount.ToTmUserType("local"));
        Assert.Equal(IdentityObjectType.DirectoryUser, IdentityObjectType.DirectoryUser.ToTmUserType("aad"));
    }
}
