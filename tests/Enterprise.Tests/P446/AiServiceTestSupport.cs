using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using Abp.MultiTenancy;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Orchestrator.AiFabric.Services;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Model;
using UiPath.Orchestrator.Core.Model.Authentication;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Orchestrator.Core.Services.MultiTenancy;
using UiPath.Orchestrator.Core.Services.Users;

namespace Enterprise.Tests.P446
{
    /// <summary>
    /// The machine learning service played by a listener on 127.0.0.1: each request is recorded
    /// and answered by the test's function (status and JSON body).
    /// </summary>
    internal sealed class FakeAiService : IDisposable
    {
        private readonly HttpListener _listener;

        public FakeAiService(Func<HttpListenerRequest, (int Status, string Json)> answer)
        {
            _listener = LoopbackPort.Http(out var address);
            Address = address;
            _ = Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = await _listener.GetContextAsync(); }
                    catch { return; }
                    Requests.Enqueue(context.Request);
                    var (status, json) = answer(context.Request);
                    context.Response.StatusCode = status;
                    context.Response.ContentType = "application/json";
                    var body = Encoding.UTF8.GetBytes(json ?? string.Empty);
                    await context.Response.OutputStream.WriteAsync(body);
                    context.Response.Close();
                }
            });
        }

        public string Address { get; }

        public ConcurrentQueue<HttpListenerRequest> Requests { get; } = new ConcurrentQueue<HttpListenerRequest>();

        public void Dispose() => _listener.Close();
    }

    /// <summary>
    /// The session of user 5 in tenant 2, with the tenant and user the managers hand out.
    /// </summary>
    internal sealed class Session : IUiSession
    {
        public static readonly Guid UserGuid = Guid.Parse("0b4c7a3e-5d1f-4c92-9a57-3e8d2f1b6c40");

        public long? UserId => 5;
        public int? TenantId => 2;
        public MultiTenancySides MultiTenancySide => MultiTenancySides.Tenant;
        public long? ImpersonatorUserId => null;
        public int? ImpersonatorTenantId => null;
        public IDisposable Use(int? tenantId, long? userId) => throw new NotSupportedException();
        public long? OrganizationUnitId => null;
        public IReadOnlyCollection<long> OrganizationUnitIds => Array.Empty<long>();
        public string RobotKey => null;
        public string UserKey => UserGuid.ToString();
        public string AccountName => "acme";
        public string AccountId => "acme\\jane";
        public string TenantName => "Default";
        public string TenantKey => "tenant-key";
        public IDisposable UseOrganizationUnit(long organizationUnitId) => throw new NotSupportedException();
        public UiExecutionContext GetExecutionContext() => throw new NotSupportedException();

        /// <summary>The service the program registers, over this session.</summary>
        public static AiFabricService Service()
        {
            var session = new Session();
            return new AiFabricService
            {
                AbpSession = session,
                Session = session,
                TenantManager = new Tenants(),
                UserManager = new Users(),
            };
        }

        private sealed class Tenants : ITenantManager
        {
            public Task<UiTenant> GetByIdAsync(int id) => Task.FromResult(id == 2 ? new UiTenant { Id = 2, Name = "Default", Key = "6f1e2d3c-tenant" } : null);

            public Task<bool> IsActiveAsync(int tenantId) => Task.FromResult(true);

            public Task<UiTenant> FindByTenantNameAsync(string tenantName) => throw new NotSupportedException();
        }

        private sealed class Users : IUserManager
        {
            public Task<UiUser> GetUserByIdAsync(long id) => Task.FromResult(id == 5 ? new UiUser { Id = 5, Key = UserGuid } : null);

            public Task<bool> CanAccessOrganizationUnitAsync(Abp.UserIdentifier user, long organizationUnitId) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Signs in a request that carries "Authorization: Test [scopes]": a token holding those scopes.
    /// </summary>
    internal sealed class TestAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
    {
        public TestAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            var header = Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Test", StringComparison.Ordinal))
            {
                return Task.FromResult(AuthenticateResult.NoResult());
            }

            var claims = new List<Claim> { new Claim(ClaimTypes.NameIdentifier, "5") };
            claims.AddRange(header.Substring(4).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => new Claim("scope", s)));
            var principal = new ClaimsPrincipal(new ClaimsIdentity(claims, "Test"));
            return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(principal, "Test")));
        }
    }
}
