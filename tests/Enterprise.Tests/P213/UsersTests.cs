using System;
using System.Collections.Generic;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Security.Claims;
using System.Text;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.IdentityModel.Tokens;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.UserManagement.Controller;
using UiPath.TestManagementHub.UserManagement.Controllers;
using UiPath.TestManagementHub.UserManagement.Domain;
using UiPath.TestManagementHub.UserManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.UserManagement.Services.Impl;
using UiPath.TestManagementHub.WebApiCommon;
using Xunit;

namespace Enterprise.Tests.P213;

public class UsersTests
{
    private static UsersController Users(UserManagementHost host) =>
        new(NullLogger<UsersController>.Instance, host.Get<IUserService>(), host.Get<IOperationContextAccessor>(), host.Get<IMapper>());

    private static Task<UserDto> Create(UserManagementHost host, string name, bool active, bool admin = false) =>
        host.Get<IUserAuthService>().CreateUserFromIdentityProviderAsync(new CreateUser
        {
            IdentityProviderId = Guid.NewGuid(), UserName = name, FirstName = name, LastName = "Test", Email = name + "@example.com", IsActive = active, IsAdmin = admin
        });

    private static T Body<T>(IActionResult result) => (T)Assert.IsType<OkObjectResult>(result).Value;

    [Fact]
    public async Task Users_are_listed_by_state_and_searched_from_three_characters()
    {
        using var host = new UserManagementHost();
        using var request = host.Request();
        var ada = await Create(host, "ada", active: true);
        await Create(host, "grace", active: false);
        await Create(host, "alan", active: true, admin: true);
        var controller = Users(host);

        async Task<string[]> List(UserRequestModel query) =>
            Body<PagingModelDto<UserDto>>((await controller.GetUsers(query)).Result).Data.Select(u => u.UserName).OrderBy(n => n).ToArray();

        Assert.Equal(new[] { "ada", "alan" }, await List(new UserRequestModel { IsActive = true }));
        Assert.Equal(new[] { "alan" }, await List(new UserRequestModel { IsAdmin = true }));
        Assert.Equal(3, (await List(new UserRequestModel { Search = "gr" })).Length);
        Assert.Equal(new[] { "grace" }, await List(new UserRequestModel { Search = "gra" }));
        Assert.Equal("ada@example.com", Body<UserDto>((await controller.GetById(ada.Id)).Result).Email);
        Assert.Equal("ada", Body<UserInfoDto>((await controller.GetUserInfo(ada.Id)).Result).UserName);
    }

    /// <summary>
    /// An inactive user's access request reaches the administrators by email; an active user's is
    /// refused.
    /// </summary>
    [Fact]
    public async Task Access_request_is_mailed_to_administrators_and_refused_once_active()
    {
        using var host = new UserManagementHost();
        Guid graceId;
        using (host.Request())
        {
            await Create(host, "alan", active: true, admin: true);
            graceId = (await Create(host, "grace", active: false)).Id;
        }

        using var request = host.Request(new UserContext { UserId = graceId });
        Assert.IsType<NoContentResult>(await Users(host).RequestAccess());

        var mail = host.Messages.Received.OfType<SendEmailCommand>().Single();
        Assert.Equal(new[] { "alan@example.com" }, mail.Recipients);
        Assert.Contains("grace Test", mail.Body);
        var legacy = Body<UserLegacyDto>((await Users(host).GetLegacyUserDataAsync()).Result);
        Assert.True(legacy.HasRequestedAccess);

        await host.Get<IUserService>().UpdateAsync(new UpdateUser { Id = graceId, IsActive = true });
        await Assert.ThrowsAsync<CustomInvalidOperationException>(() => Users(host).RequestAccess());
    }

    /// <summary>
    /// Patching a user active clears their access request and announces the activation.
    /// </summary>
    [Fact]
    public async Task Patching_a_user_active_clears_the_request_and_announces_it()
    {
        using var host = new UserManagementHost();
        using var request = host.Request();
        var grace = await Create(host, "grace", active: false);
        await host.Get<IUserService>().RequestAccessAsync(grace.Id);

        var patch = new JsonPatchDocument<UserDto>().Replace(u => u.IsActive, true);
        Assert.IsType<NoContentResult>((await Users(host).PatchUser(grace.Id, patch)).Result);

        var user = await host.Get<IUserService>().GetUserByIdAsync(grace.Id);
        Assert.Equal((true, false), (user.IsActive, user.HasRequestedAccess));
        Assert.Equal(grace.Id, host.Messages.Received.OfType<UserActivated>().Single().Id);
    }

    [Fact]
    public async Task In_the_cloud_users_are_managed_from_the_portal()
    {
        using var host = new UserManagementHost(("Platform:CloudEnabled", "true"));
        using var request = host.Request();
        var ada = await Create(host, "ada", active: true);

        var error = await Assert.ThrowsAsync<CustomInvalidOperationException>(() =>
            Users(host).UpdateUser(ada.Id, new UpdateUserRequest { IsActive = false }));
        Assert.Equal(UserService.UserManagementRestricted, error.Message);
        Assert.True((await host.Get<IUserService>().GetUserByIdAsync(ada.Id)).IsActive);
    }

    /// <summary>
    /// Settings are read by the user's id, their JSON as an object. (Their writes run in the
    /// service's transactional unit of work, part 063's AppUnitOfWork, which needs SQL Server.)
    /// </summary>
    [Fact]
    public async Task User_settings_are_read_by_user_id()
    {
        using var host = new UserManagementHost();
        using var request = host.Request();
        var userId = Guid.NewGuid();
        var db = host.Get<UserManagementDbContext>();
        db.UserManagement.Add(new UserDataEntity { Id = userId, Language = "fr", SettingsValue = "{\"theme\":\"dark\"}", TenantId = UserManagementHost.Tenant });
        await db.SaveChangesAsync();
        var settings = host.Get<IUserSettingsService>();

        var stored = await settings.GetByUserIdAsync(userId);

        Assert.Equal(("fr", "dark"), (stored.Language, (string)stored.Settings["theme"]));
        Assert.True(await settings.CheckIfUserSettingsExistAsync(userId));
        Assert.False(await settings.CheckIfUserSettingsExistAsync(Guid.NewGuid()));
        await Assert.ThrowsAsync<CustomNotFoundException>(() => settings.GetByUserIdAsync(Guid.NewGuid()));
    }

    /// <summary>
    /// Tokens are stored protected, with the access token's expiry; a new session without a sid
    /// replaces the user's earlier sid-less ones. The session endpoints answer for the caller's session.
    /// </summary>
    [Fact]
    public async Task Session_tokens_are_stored_protected_and_served_to_their_session()
    {
        using var host = new UserManagementHost();
        var userId = Guid.NewGuid();
        Guid sessionId;
        var expires = DateTime.UtcNow.AddHours(1);
        var accessToken = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(claims: new[] { new Claim("sub", "ada") }, expires: expires,
            signingCredentials: new SigningCredentials(new SymmetricSecurityKey(Encoding.ASCII.GetBytes(new string('k', 32))), SecurityAlgorithms.HmacSha256)));
        using (host.Request())
        {
            var sessions = host.Get<IUserSessionService>();
            await sessions.CreateOrUpdateSession(new CreateUserSession { UserId = userId, IdToken = "old" });
            sessionId = await sessions.CreateOrUpdateSession(new CreateUserSession { UserId = userId, IdToken = "id" });
            await sessions.StoreTokens(new UpdateSessionTokens { Id = sessionId, AccessToken = accessToken, RefreshToken = "refresh" });

            var stored = await host.Get<UserManagementDbContext>().UserSessions.SingleAsync();
            Assert.Equal((sessionId, "p:refresh"), (stored.Id, stored.RefreshToken));
            Assert.Equal(expires, stored.AccessTokenValidTo.Value, TimeSpan.FromSeconds(1));
        }

        using var request = host.Request(new UserContext { UserId = userId, UserSessionId = sessionId, SessionState = "state", TokenExpiry = 42 });
        var controller = new UserSessionController(NullLogger<UserSessionController>.Instance, host.Get<IUserSessionService>(), host.Get<IOperationContextAccessor>());

        Assert.Equal("id", Body<UserSessionDto>((await controller.GetIdToken()).Result).IdToken);
        Assert.Equal((accessToken, 42L), Body<UserSessionDto>((await controller.GetAccessToken()).Result) is var a ? (a.AccessToken, a.TokenExpiry) : default);
        var details = Body<UserSessionDto>((await controller.GetUserSessionDetails()).Result);
        Assert.Equal(("state", sessionId.ToString(), "refresh"), (details.SessionState, details.SessionId, details.RefreshToken));
    }

    /// <summary>
    /// The task-capture application gets a token signed with its key that carries the caller's
    /// tenant; other applications and callers without a user get none.
    /// </summary>
    [Fact]
    public async Task Task_capture_gets_a_signed_token_for_the_callers_tenant()
    {
        var taskCapture = Guid.NewGuid();
        var other = Guid.NewGuid();
        var key = new string('x', 32);
        using var host = new UserManagementHost(
            ("ThirdPartyApplications:0:ApplicationName", "TaskCapture"), ("ThirdPartyApplications:0:ApplicationId", taskCapture.ToString()),
            ("ThirdPartyApplications:0:Key", key), ("ThirdPartyApplications:0:Duration", "2"),
            ("ThirdPartyApplications:1:ApplicationName", "Other"), ("ThirdPartyApplications:1:ApplicationId", other.ToString()));
        var controller = new ThirdPartyAuthController(NullLogger<ThirdPartyAuthController>.Instance, host.Get<IThirdPartyAuthService>());

        using (host.Request())
        {
            Assert.Null(controller.GetTokenForApplication(taskCapture).Value);
        }
        using var request = host.Request(new UserContext { UserId = Guid.NewGuid() });
        var token = controller.GetTokenForApplication(taskCapture).Value;
        Assert.Null(controller.GetTokenForApplication(other).Value);
        Assert.Equal(new[] { "TaskCapture", "Other" }, Body<IEnumerable<ApplicationDto>>(controller.GetApplications().Result).Select(a => a.ApplicationName));

        var principal = new JwtSecurityTokenHandler().ValidateToken(token.Token, new TokenValidationParameters
        {
            IssuerSigningKey = new SymmetricSecurityKey(Encoding.ASCII.GetBytes(key)), ValidateIssuer = false, ValidateAudience = false
        }, out var validated);
        Assert.Equal(UserManagementHost.Tenant.ToString(), principal.FindFirst("tm.tid").Value);
        Assert.True(principal.IsInRole("TaskCapture"));
        Assert.InRange(validated.ValidTo, DateTime.UtcNow.AddDays(2).AddMinutes(-1), DateTime.UtcNow.AddDays(2).AddMinutes(1));
    }
}
