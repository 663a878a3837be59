using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.AspNetCore.Routing;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UiPath.Platform.Rbac;
using UiPath.Platform.Rbac.Attributes;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Enums;
using UiPath.Platform.Rbac.Exceptions;
using UiPath.Platform.Rbac.Persistence;
using UiPath.Platform.Rbac.Security;
using UiPath.Platform.Rbac.Services;
using Xunit;

namespace Enterprise.Tests.P453;

/// <summary>
/// Rbac services as RbacServiceSetup registers them, over SQLite in memory, with a fake identity
/// server answering the group membership call.
/// </summary>
public sealed class RbacTests : IDisposable
{
    private sealed class Context : IRbacContext
    {
        public string IdentityServerBaseUrl => "http://identity.test";
        public string IdentityServerClientName => "identity";
        public CancellationToken CancellationToken => CancellationToken.None;
        public Guid AccountId { get; } = Guid.NewGuid();
        public Guid TenantId { get; } = Guid.NewGuid();
        public Guid UserId { get; set; } = Guid.NewGuid();
        public bool Bypass { get; set; }

        public Task<bool> ShouldBypassAuthorization(AuthorizationFilterContext context, RbacValidationRequest request) => Task.FromResult(Bypass);
    }

    /// <summary>Answers the group membership call with the groups of <see cref="MemberOf"/>.</summary>
    private sealed class IdentityServer : HttpMessageHandler, IHttpClientFactory
    {
        public readonly List<(string Url, string Body)> Requests = new();
        public Guid[] MemberOf = Array.Empty<Guid>();
        public HttpStatusCode Status = HttpStatusCode.OK;

        public HttpClient CreateClient(string name) => new(this, false);

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var body = await request.Content.ReadAsStringAsync(cancellationToken);
            Requests.Add((request.RequestUri.ToString(), body));
            var asked = JObject.Parse(body)["groupIds"].Select(g => (Guid)g);
            var json = new JArray(asked.Intersect(MemberOf).Select(g => new JObject { ["identifier"] = g })).ToString();
            return new HttpResponseMessage(Status) { Content = new StringContent(json, Encoding.UTF8, "application/json"), RequestMessage = request };
        }
    }

    private const string FastGuid = "(rbac.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";
    private const string SqliteGuid = "(hex(randomblob(4)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(2)) || '-' || hex(randomblob(6)))";

    private readonly SqliteConnection _connection = new("DataSource=:memory:");
    private readonly Context _context = new();
    private readonly IdentityServer _identity = new();
    private readonly ServiceProvider _provider;
    private readonly Guid _project = Guid.NewGuid();

    public RbacTests()
    {
        _connection.Open();
        var options = new DbContextOptionsBuilder().UseSqlite(_connection).Options;
        var services = new ServiceCollection();
        services.AddLogging();
        services.AddSingleton<IRbacContext>(_context);
        services.AddSingleton<IHttpClientFactory>(_identity);
        var mapper = new MapperConfiguration(mc => RbacServiceSetup.Initialize(services, mc, options)).CreateMapper();
        services.AddSingleton(mapper);
        _provider = services.BuildServiceProvider();

        var db = _provider.GetRequiredService<RbacDbContext>();
        db.Database.ExecuteSqlRaw(db.Database.GenerateCreateScript().Replace(FastGuid, SqliteGuid));
    }

    public void Dispose()
    {
        _provider.Dispose();
        _connection.Dispose();
    }

    private IRolesService Roles => _provider.GetRequiredService<IRolesService>();
    private IRbacService Rbac => _provider.GetRequiredService<IRbacService>();

    private Task<RoleDto> CreateRole(string name, params string[] permissions) =>
        Roles.CreateRoleAsync(new RoleDto { Name = name, ResourceType = "Project", Permissions = permissions });

    private async Task Assign(string role, Guid userOrGroup, IdentityObjectType type, Guid? resource = null)
    {
        await Rbac.CreateUserRoleForResourceAsync(new CreateResourceUserRoleRequestDto
        {
            RoleName = role, ResourceType = "Project", ResourceId = resource ?? _project,
            UserOrGroupId = userOrGroup, UserType = type, TenantId = _context.TenantId
        });
    }

    private Task<bool> HasRole(string role, Guid resource) =>
        Rbac.CanUserAccessResourceAsync(new ResourceUserRoleDto
        {
            RoleName = role, ResourceType = "Project", ResourceId = resource,
            UserOrGroupId = _context.UserId, TenantId = _context.TenantId
        });

    private static AuthorizationFilterContext Request(string projectId)
    {
        var route = new RouteData();
        if (projectId != null)
            route.Values["projectId"] = projectId;
        return new AuthorizationFilterContext(new ActionContext(new DefaultHttpContext(), route, new ActionDescriptor()), new List<IFilterMetadata>());
    }

    [Fact]
    public async Task CreateRole_StoresRoleOfItsResourceTypeWithPermissionsInTheTenant()
    {
        var created = await CreateRole("Tester", "Tests.Read", "Tests.Write");

        var read = await Roles.GetByIdAsync(created.Id);
        Assert.Equal("Tester", read.Name);
        Assert.Equal(new[] { "Tests.Read", "Tests.Write" }, read.Permissions.OrderBy(p => p));
        Assert.Equal(_context.TenantId, read.TenantId);
        Assert.Equal(created.Id, (await Roles.GetByNameAndResourceTypeAsync("Tester", "Project")).Id);
        Assert.True(await Roles.CheckRoleNameExistAsync("Tester", "Project"));
        Assert.False(await Roles.CheckRoleNameExistAsync("Tester", "Tenant"));
        await Assert.ThrowsAsync<RbacRecordNotFoundException>(() => Roles.GetByNameAndResourceTypeAsync("Tester", "Tenant"));
    }

    [Fact]
    public async Task UpdateRole_ReplacesDescriptionAndPermissionSet()
    {
        var role = await CreateRole("Tester", "Tests.Read", "Tests.Write");

        await Roles.UpdateRoleAsync(new UpdateRoleRequestDto { Id = role.Id, Description = "runs tests", Permissions = new[] { "Tests.Read", "Tests.Run" } });

        var read = await Roles.GetByIdAsync(role.Id);
        Assert.Equal("runs tests", read.Description);
        Assert.Equal(new[] { "Tests.Read", "Tests.Run" }, read.Permissions.OrderBy(p => p));
    }

    [Fact]
    public async Task DeleteRole_RemovesItsAssignments_AndUnknownIdsAreReportedWithTheId()
    {
        var role = await CreateRole("Tester", "Tests.Read");
        await Assign("Tester", _context.UserId, IdentityObjectType.User);

        await Roles.DeleteRoleAsync(role.Id);

        var error = await Assert.ThrowsAsync<RbacRecordNotFoundException>(() => Roles.GetByIdAsync(role.Id));
        Assert.Contains(role.Id.ToString(), error.Message);
        Assert.Empty(await _provider.GetRequiredService<RbacDbContext>().ResourceUserRolesEntity.ToListAsync());
        Assert.Empty(await Roles.GetAllPermissionsByRoleIdsAsync(new[] { role.Id }));
    }

    [Fact]
    public async Task CanUserAccess_ByRoleDirectlyOnTheSameResourceOnly()
    {
        await CreateRole("Tester", "Tests.Read");
        await Assign("Tester", _context.UserId, IdentityObjectType.User);

        Assert.True(await HasRole("Tester", _project));
        Assert.False(await HasRole("Tester", Guid.NewGuid()));
        Assert.Empty(_identity.Requests);
    }

    [Fact]
    public async Task CanUserAccess_ThroughAGroupTheIdentityServerSaysTheUserIsIn()
    {
        var group = Guid.NewGuid();
        var otherGroup = Guid.NewGuid();
        await CreateRole("Tester", "Tests.Read");
        await Assign("Tester", group, IdentityObjectType.DirectoryGroup);
        await Assign("Tester", otherGroup, IdentityObjectType.LocalGroup);
        await Assign("Tester", Guid.NewGuid(), IdentityObjectType.User);

        Assert.False(await HasRole("Tester", _project));
        _identity.MemberOf = new[] { group };
        Assert.True(await HasRole("Tester", _project));

        var (url, body) = _identity.Requests.Last();
        Assert.Equal($"http://identity.test/api/Directory/GroupMembership/{_context.AccountId}", url);
        Assert.Equal(_context.UserId, (Guid)JObject.Parse(body)["userId"]);
        Assert.Equal(new[] { group, otherGroup }.OrderBy(g => g), JObject.Parse(body)["groupIds"].Select(g => (Guid)g).OrderBy(g => g));
    }

    [Fact]
    public async Task CanUserAccess_IsDeniedWhenTheIdentityServerFails()
    {
        var group = Guid.NewGuid();
        await CreateRole("Tester", "Tests.Read");
        await Assign("Tester", group, IdentityObjectType.LocalGroup);
        _identity.MemberOf = new[] { group };
        _identity.Status = HttpStatusCode.InternalServerError;

        Assert.False(await HasRole("Tester", _project));
    }

    [Fact]
    public async Task CanUserAccess_ByAnyPermissionOfItsRoles()
    {
        await CreateRole("Tester", "Tests.Read", "Tests.Write");
        await Assign("Tester", _context.UserId, IdentityObjectType.User);

        bool Can(params string[] permissions) => Rbac.CanUserAccessResourceAsync(new ResourceUserPermissionsDto
        {
            Permissions = permissions, ResourceType = "Project", ResourceId = _project,
            UserOrGroupId = _context.UserId, TenantId = _context.TenantId
        }).Result;

        Assert.True(Can("Projects.Delete", "Tests.Write"));
        Assert.False(Can("Projects.Delete"));
        Assert.Equal(new[] { "Tests.Read", "Tests.Write" }, (await Rbac.GetUserPermissions(new ResourceUserDto
        {
            ResourceType = "Project", ResourceId = _project, UserOrGroupId = _context.UserId, TenantId = _context.TenantId
        })).OrderBy(p => p));
    }

    [Fact]
    public async Task Filter_LetsThroughAUserWithThePermission_AndAnswers403Otherwise()
    {
        await CreateRole("Tester", "Tests.Read");
        await Assign("Tester", _context.UserId, IdentityObjectType.User);
        var filter = (RbacFilter)new HasAnyPermissionsAttribute("Project", "projectId", ResourceKeySource.Route, "Tests.Read").CreateInstance(_provider);

        var allowed = Request(_project.ToString());
        await filter.OnAuthorizationAsync(allowed);
        Assert.Null(allowed.Result);

        var denied = Request(Guid.NewGuid().ToString());
        await filter.OnAuthorizationAsync(denied);
        var result = Assert.IsType<ObjectResult>(denied.Result);
        Assert.Equal(403, result.StatusCode);
        var body = JObject.Parse(JsonConvert.SerializeObject(result.Value));
        Assert.Equal("NoAccess", (string)body["errorCode"]);
        Assert.Equal("projectId", (string)body["resourceKeyName"]);
        Assert.False(string.IsNullOrEmpty((string)body["message"]));
    }

    [Fact]
    public async Task Filter_ChecksARoleWhenNoPermissionIsGiven()
    {
        await CreateRole("Tester", "Tests.Read");
        await Assign("Tester", _context.UserId, IdentityObjectType.User);
        var filter = (RbacFilter)new RbacAttribute("Project", "projectId", ResourceKeySource.Route, null, false, "Tester").CreateInstance(_provider);

        var allowed = Request(_project.ToString());
        await filter.OnAuthorizationAsync(allowed);
        Assert.Null(allowed.Result);

        _context.UserId = Guid.NewGuid();
        var denied = Request(_project.ToString());
        await filter.OnAuthorizationAsync(denied);
        Assert.Equal(403, Assert.IsType<ObjectResult>(denied.Result).StatusCode);
    }

    [Fact]
    public async Task Filter_TenantResourcesUseTheCurrentTenant_BypassSkipsTheCheck_AndAMissingKeyThrows()
    {
        await Roles.CreateRoleAsync(new RoleDto { Name = "Admin", ResourceType = "Tenant", Permissions = new[] { "Tenant.Manage" } });
        await Rbac.CreateUserRoleForResourceAsync(new CreateResourceUserRoleRequestDto
        {
            RoleName = "Admin", ResourceType = "Tenant", ResourceId = _context.TenantId,
            UserOrGroupId = _context.UserId, UserType = IdentityObjectType.User, TenantId = _context.TenantId
        });
        var tenantFilter = (RbacFilter)new HasAnyPermissionsAttribute("Tenant", null, ResourceKeySource.RbacContext, "Tenant.Manage").CreateInstance(_provider);
        var projectFilter = (RbacFilter)new HasAnyPermissionsAttribute("Project", "projectId", ResourceKeySource.Route, "Tenant.Manage").CreateInstance(_provider);

        var tenantRequest = Request(null);
        await tenantFilter.OnAuthorizationAsync(tenantRequest);
        Assert.Null(tenantRequest.Result);

        await Assert.ThrowsAsync<InvalidOperationException>(() => projectFilter.OnAuthorizationAsync(Request(null)));

        _context.Bypass = true;
        var bypassed = Request(null);
        await projectFilter.OnAuthorizationAsync(bypassed);
        Assert.Null(bypassed.Result);
    }

    [Fact]
    public async Task EarlierServiceSet_ListsOnlyTheCurrentTenantsHoldersOfARole()
    {
        var db = new UiPath.Platform.Rbac.Persistance.RbacDbContext(new DbContextOptionsBuilder().UseSqlite(_connection).Options);
        var role = new UiPath.Platform.Rbac.Domain.RoleEntity { Id = Guid.NewGuid(), Name = "Project Owner", ResourceType = "Project" };
        db.Add(role);
        foreach (var tenant in new[] { _context.TenantId, Guid.NewGuid() })
            db.Add(new UiPath.Platform.Rbac.Domain.ResourceUserRoleEntity
            {
                Id = Guid.NewGuid(), RoleId = role.Id, ResourceType = "Project", ResourceId = _project,
                UserOrGroupId = Guid.NewGuid(), UserType = IdentityObjectType.User, TenantId = tenant
            });
        await db.SaveChangesAsync();
        var mapper = new MapperConfiguration(mc => mc.AddProfile<UiPath.Platform.Rbac.Service.Mapping.RbacMappingProfile>()).CreateMapper();
        var rbac = new UiPath.Platform.Rbac.Service.Impl.RbacService(_context, db, mapper, null,
            new UiPath.Platform.Rbac.Service.Impl.RolesService(_context, db, mapper));

        var owners = await rbac.GetEntitiesWithARoleAsync(new[] { _project }, "Project Owner", "Project");

        Assert.Equal(_context.TenantId, Assert.Single(owners).TenantId);
    }
}
