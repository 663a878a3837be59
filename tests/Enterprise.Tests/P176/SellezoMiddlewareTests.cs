using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using UiPath.IdentityServer.Authentication.Sellezo;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using Xunit;

namespace Enterprise.Tests.P176
{
    /// <summary>
    /// This part's copy of the SSO cookie middleware (plain ILogger), in a test host over the
    /// ApplicationDbContext with SQLite in memory.
    /// </summary>
    public class SellezoMiddlewareTests : IAsyncLifetime
    {
        private readonly SqliteConnection _connection = new SqliteConnection("DataSource=:memory:");
        private IHost _host;

        public async Task InitializeAsync()
        {
            _connection.Open();
            _host = await StartAsync(new Dictionary<string, string>
            {
                ["Authentication:Obvatro:Enabled"] = "true",
                ["Authentication:Obvatro:CacheToApplicationCookie"] = "true"
            });

            using var scope = _host.Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<ApplicationDbContext>();
            db.Database.EnsureCreated();
            var partition = new Partition { GlobalId = Guid.NewGuid() };
            db.Partitions.Add(partition);
            await db.SaveChangesAsync();
            var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
            await users.CreateAsync(new ApplicationUser { UserName = "u1_sales", MasterPartitionId = partition.Id, IsActive = true });
            await users.CreateAsync(new ApplicationUser { UserName = "u2_sales", MasterPartitionId = partition.Id, IsActive = false });
        }

        private Task<IHost> StartAsync(Dictionary<string, string> settings) =>
            new HostBuilder().ConfigureWebHost(web => web.UseTestServer()
                .ConfigureAppConfiguration(config => config.AddInMemoryCollection(settings))
                .ConfigureServices(services =>
                {
                    services.AddDbContext<ApplicationDbContext>(options => options.UseSqlite(_connection));
                    services.AddIdentity<ApplicationUser, ApplicationRole>().AddEntityFrameworkStores<ApplicationDbContext>();
                })
                .Configure((context, app) =>
                {
                    app.UseAuthentication();
                    app.UseObvatro(IdentityConstants.ApplicationScheme, context.Configuration);
                    app.Run(async http =>
                    {
                        var user = http.User;
                        await http.Response.WriteAsync(user.FindFirst("obvatro_auth") == null ? "anonymous" : user.FindFirst("directory_login").Value);
                    });
                })).StartAsync();

        public async Task DisposeAsync()
        {
            await _host.StopAsync();
            _connection.Dispose();
        }

        private static async Task<HttpResponseMessage> GetAsync(IHost host, string cookie)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, "/");
            if (cookie != null) request.Headers.Add("Cookie", "SMBCJINTRA=" + Uri.EscapeDataString(cookie));
            return await host.GetTestServer().CreateClient().SendAsync(request);
        }

        [Fact]
        public async Task SsoCookie_OfAnActiveUser_SignsTheUserIn()
        {
            var response = await GetAsync(_host, "user_id=u1&kenmu_joretsu=sales");

            Assert.Equal("u1_sales", await response.Content.ReadAsStringAsync());
            Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNetCore.Identity.Application="));
        }

        [Fact]
        public async Task SsoCookie_OfAnInactiveUser_LeavesTheRequestAnonymous()
        {
            var response = await GetAsync(_host, "user_id=u2&kenmu_joretsu=sales");

            Assert.Equal("anonymous", await response.Content.ReadAsStringAsync());
        }
    }
}
