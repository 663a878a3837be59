using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Notification.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.Events;
using UiPath.TestManagementHub.UserManagement.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Services;
using Xunit;

namespace Enterprise.Tests.P213;

public class UserAuthServiceTests
{
    private static ClaimsIdentity Tmh(ClaimsPrincipal principal) => principal.Identities.Single(i => i.AuthenticationType == "tmh");

    private static string[] Roles(ClaimsPrincipal principal) => Tmh(principal).FindAll(ClaimTypes.Role).Select(c => c.Value).ToArray();

    /// <summary>
    /// A first sign-in stores an inactive user and a session; roles come once an administrator has
    /// activated the user (who is told by email), and a changed name is written back.
    /// </summary>
    [Fact]
    public async Task Sign_in_provisions_the_user_and_session_and_roles_follow_activation()
    {
        using var host = new UserManagementHost();
        using var request = host.Request();
        var auth = host.Get<IUserAuthService>();
        var subject = Guid.NewGuid();

        var first = UserManagementHost.Principal(subject, "ada");
        await auth.AuthenticateUserPrincipalAsync(first, new CreateUserSession { IdToken = "id-1", SessionId = "sid-1" }, "state-1");

        var claims = Tmh(first);
        var userId = Guid.Parse(claims.FindFirst("tm.uid").Value);
        var sessionId = Guid.Parse(claims.FindFirst("tm.sid").Value);
        Assert.Equal(UserManagementHost.Tenant.ToString(), claims.FindFirst("tm.tid").Value);
        Assert.Equal("state-1", claims.FindFirst("session_state").Value);
        Assert.Empty(Roles(first));
        Assert.False(await auth.IsUserActiveAsync(userId));
        Assert.Equal("id-1", (await host.Get<IUserSessionService>().GetById(sessionId)).IdToken);
        Assert.Equal(userId, host.Messages.Received.OfType<UserCreated>().Single().Id);

        await host.Get<IUserService>().UpdateAsync(new UpdateUser { Id = userId, IsActive = true });
        Assert.Equal(new[] { "ada@example.com" }, host.Messages.Received.OfType<SendEmailCommand>().Single().Recipients);

        // The next sign-in is another request, with services of its own.
        var second = UserManagementHost.Principal(subject, "ada", lastName: "King");
        await host.Get<IUserAuthService>().AuthenticateUserPrincipalAsync(second, new CreateUserSession { IdToken = "id-2", SessionId = "sid-1" });

        Assert.Equal(userId.ToString(), Tmh(second).FindFirst("tm.uid").Value);
        Assert.Equal(sessionId.ToString(), Tmh(second).FindFirst("tm.sid").Value);
        Assert.Equal(new[] { "user" }, Roles(second));
        var user = await host.Get<IUserAuthQueryService>().GetUserByIdAsync(userId);
        Assert.Equal(("King", subject), (user.LastName, user.IdentityProviderId.Value));
        Assert.Single(host.Messages.Received.OfType<UserCreated>());
    }

    /// <summary>
    /// The configured initial administrator starts active with the admin role; in the cloud every
    /// new user starts active.
    /// </summary>
    [Theory]
    [InlineData("admin", "false", new[] { "user", "admin" })]
    [InlineData("grace", "true", new[] { "user" })]
    public async Task Initial_administrator_and_cloud_users_start_active(string userName, string cloud, string[] roles)
    {
        using var host = new UserManagementHost(("Platform:CloudEnabled", cloud));
        using var request = host.Request();

        var principal = UserManagementHost.Principal(Guid.NewGuid(), userName);
        await host.Get<IUserAuthService>().AuthenticateUserPrincipalAsync(principal);

        Assert.Equal(roles, Roles(principal));
        Assert.Null(Tmh(principal).FindFirst("tm.sid"));
    }

    /// <summary>
    /// A user stored by name before the identity provider knew them is taken over, not duplicated.
    /// </summary>
    [Fact]
    public async Task User_stored_by_name_is_linked_to_the_identity_provider()
    {
        using var host = new UserManagementHost();
        using var request = host.Request();
        var auth = host.Get<IUserAuthService>();
        var stored = await auth.CreateUserFromIdentityProviderAsync(new CreateUser { UserName = "ada", IsActive = true });

        var subject = Guid.NewGuid();
        var principal = UserManagementHost.Principal(subject, "ada");
        await auth.AuthenticateUserPrincipalAsync(principal);

        Assert.Equal(stored.Id.ToString(), Tmh(principal).FindFirst("tm.uid").Value);
        Assert.Equal(stored.Id, (await auth.GetUserByIdentityProviderIdAsync(subject)).Id);
        Assert.Equal(new[] { "user" }, Roles(principal));
    }

    [Fact]
    public async Task Sign_in_without_subject_or_tenant_is_refused()
    {
        using var host = new UserManagementHost();
        var auth = host.Get<IUserAuthService>();
        var noSubject = new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim("preferred_username", "ada") }, "oidc"));

        using (host.Request())
        {
            await Assert.ThrowsAsync<CustomUnauthorizedException>(() => auth.AuthenticateUserPrincipalAsync(noSubject));
        }
        await Assert.ThrowsAsync<CustomUnauthorizedException>(() => auth.AuthenticateUserPrincipalAsync(UserManagementHost.Principal(Guid.NewGuid(), "ada")));
    }

    /// <summary>
    /// Directory users are created once: a second request for the same identity gives the stored one.
    /// </summary>
    [Fact]
    public async Task Users_from_the_identity_provider_are_created_once()
    {
        using var host = new UserManagementHost();
        using var request = host.Request();
        var auth = host.Get<IUserAuthService>();
        var command = new CreateUser { IdentityProviderId = Guid.NewGuid(), UserName = "grace", IsActive = true };

        var created = await auth.CreateUserFromIdentityProviderAsync(command);
        var again = await auth.CreateUserFromIdentityProviderAsync(new CreateUser { IdentityProviderId = command.IdentityProviderId, UserName = "grace" });

        Assert.Equal(created.Id, again.Id);
        Assert.True(again.IsActive);
        Assert.Null(await auth.GetUserByIdentityProviderIdAsync(Guid.NewGuid()));
        Assert.False(await auth.IsUserActiveAsync(Guid.NewGuid()));
    }

    [Fact]
    public async Task Password_sign_in_is_for_the_configured_test_users()
    {
        using var host = new UserManagementHost();
        using var request = host.Request();
        var auth = host.Get<IUserAuthService>();

        var token = await auth.AuthenticateAsync("TESTER");

        Assert.Equal("token-of-tester", token.AccessToken);
        Assert.Equal(("tester", "secret"), (host.Platform.Grants.Single().UserName, host.Platform.Grants.Single().Password));
        await Assert.ThrowsAsync<CustomUnauthorizedException>(() => auth.AuthenticateAsync("mallory"));
    }

    /// <summary>
    /// On the platform the stored admin flag and the admin role follow the account's administrators
    /// group; off the platform the flag that the administrators set stays.
    /// </summary>
    [Fact]
    public async Task Admin_flag_follows_the_administrators_group_on_the_platform()
    {
        using var host = new UserManagementHost(("Platform:IntegrationEnabled", "true"), ("Platform:CloudEnabled", "true"));
        using var request = host.Request();
        var auth = host.Get<IUserAuthService>();
        var subject = Guid.NewGuid();
        var principal = UserManagementHost.Principal(subject, "ada");
        await auth.AuthenticateUserPrincipalAsync(principal);
        var userId = Guid.Parse(Tmh(principal).FindFirst("tm.uid").Value);

        host.Platform.Administrators.Add(subject);
        await auth.InferAdminRoleAndUpdateUserAsync(principal);
        Assert.True((await auth.GetUserByIdAsync(userId)).IsAdmin);
        Assert.Equal(new[] { "user", "admin" }, Roles(principal));

        host.Platform.Administrators.Clear();
        await auth.InferAdminRoleAndUpdateUserAsync(principal);
        Assert.False((await auth.GetUserByIdAsync(userId)).IsAdmin);
        Assert.Equal(new[] { "user" }, Roles(principal));
    }

    [Fact]
    public async Task Admin_flag_set_by_administrators_stays_off_the_platform()
    {
        using var host = new UserManagementHost();
        using var request = host.Request();
        var auth = host.Get<IUserAuthService>();
        var principal = UserManagementHost.Principal(Guid.NewGuid(), "ada");
        await auth.AuthenticateUserPrincipalAsync(principal);
        var userId = Guid.Parse(Tmh(principal).FindFirst("tm.uid").Value);
        await host.Get<IUserService>().UpdateAsync(new UpdateUser { Id = userId, IsActive = true, IsAdmin = true });

        await host.Get<IUserAuthService>().InferAdminRoleAndUpdateUserAsync(principal);

        Assert.True((await host.Get<IUserAuthService>().GetUserByIdAsync(userId)).IsAdmin);
    }

    /// <summary>
    /// Local sign-out ends the licensed session, deletes the stored one and drops the cookie;
    /// identity sign-out drops the cookie and signs out of the identity provider.
    /// </summary>
    [Fact]
    public async Task Sign_out_ends_the_session_locally_or_at_the_identity_provider()
    {
        using var host = new UserManagementHost();
        Guid sessionId;
        using (host.Request())
        {
            var principal = UserManagementHost.Principal(Guid.NewGuid(), "ada");
            await host.Get<IUserAuthService>().AuthenticateUserPrincipalAsync(principal, new CreateUserSession { IdToken = "id", SessionId = "sid" });
            sessionId = Guid.Parse(Tmh(principal).FindFirst("tm.sid").Value);
        }

        var authentication = new Authentication();
        var http = new DefaultHttpContext { RequestServices = new ServiceCollection().AddSingleton<IAuthenticationService>(authentication).BuildServiceProvider() };
        using var request = host.Request(new UserContext { UserSessionId = sessionId });
        var auth = host.Get<IUserAuthService>();

        await auth.SignOutLocalAsync(http);
        Assert.Equal(new[] { sessionId }, host.Platform.EndedSessions);
        Assert.Null(await host.Get<IUserSessionService>().GetById(sessionId, throwNotFound: false));
        Assert.Equal(new[] { "TMH.AUTH.COOKIE" }, authentication.SignedOut);

        await auth.SignOutFromIdentityAsync(http);
        Assert.Equal(new[] { "TMH.AUTH.COOKIE", "TMH.AUTH.COOKIE", "oidc" }, authentication.SignedOut);
    }

    private sealed class Authentication : IAuthenticationService
    {
        public List<string> SignedOut { get; } = new();

        public Task SignOutAsync(HttpContext context, string scheme, AuthenticationProperties properties)
        {
            SignedOut.Add(scheme);
            return Task.CompletedTask;
        }

        public Task<AuthenticateResult> AuthenticateAsync(HttpContext context, string scheme) => throw new NotSupportedException();
        public Task ChallengeAsync(HttpContext context, string scheme, AuthenticationProperties properties) => throw new NotSupportedException();
        public Task ForbidAsync(HttpContext context, string scheme, AuthenticationProperties properties) => throw new NotSupportedException();
        public Task SignInAsync(HttpContext context, string scheme, ClaimsPrincipal principal, AuthenticationProperties properties) => throw new NotSupportedException();
    }
}
