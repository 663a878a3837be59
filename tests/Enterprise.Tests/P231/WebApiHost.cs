using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Operations.Persistence;
using UiPath.TestManagementHub.WebAPI;

namespace Enterprise.Tests.P231;

/// <summary>
/// The web program as its own host builder makes it (Program.CreateHostBuilder, Startup), on the
/// test server, with its settings given as command-line arguments as the program takes them. The
/// hub database is not reached: the server that the settings name is not there, so the test
/// lets background services that need it fail without stopping the host, and gives the operations
/// log SQLite in memory. The program keeps its plug-ins process-wide (PluginManager), so one host
/// serves every test.
/// </summary>
internal sealed class WebApiHost
{
    private static readonly Lazy<Task<WebApiHost>> SharedHost = new(() => StartAsync(new Dictionary<string, string>
    {
        ["Basic:PublicConfigKeys"] = "Basic:EnableBackgroundTasks;Basic:FrontendUrl",
        ["Basic:ApplicationPathBase"] = "/tm",
        ["FeatureFlags:ReExecution"] = "true",
        ["FeatureFlags:SignalR"] = "true",
        ["Platform:CloudEnabled"] = "false",
    }));

    private static readonly SqliteConnection OperationsConnection = new("Data Source=:memory:");

    public static Task<WebApiHost> SharedAsync() => SharedHost.Value;

    public const string EncryptionKey = "bG9jYWwtZGV2ZWxvcG1lbnQtZW5jcnlwdGlvbi1rZXk=";
    public const string TaskCaptureKey = "task-capture-application-key-0123456789";

    private readonly IHost _host;

    private WebApiHost(IHost host)
    {
        _host = host;
        Client = host.GetTestClient();
    }

    public HttpClient Client { get; }

    public IServiceProvider Services => _host.Services;

    private static async Task<WebApiHost> StartAsync(IDictionary<string, string> settings)
    {
        OperationsConnection.Open();
        var operationsOptions = new DbContextOptionsBuilder().UseSqlite(OperationsConnection).Options;
        var values = new Dictionary<string, string>
        {
            ["Basic:FrontendUrl"] = "http://localhost",
            ["Basic:RequestScheme"] = "http",
            ["Basic:EnableAutomaticMigrations"] = "false",
            ["Basic:EnableBackgroundTasks"] = "false",
            ["Basic:EnableMessaging"] = "false",
            ["Security:DataEncryptionKey"] = EncryptionKey,
            ["Database:ConnectionStrings:TestManagementHub"] = "Server=localhost,1;Database=TestManager;User Id=sa;Password=unset;TrustServerCertificate=True;Connect Timeout=1",
            ["IdentityServer:Authority"] = "https://localhost/identity",
            ["IdentityServer:IdentityServerClientId"] = "TestManager",
            ["LaunchDarkly:Enabled"] = "false",
            ["TmhTelemetry:Enabled"] = "false",
            ["Storage:Location"] = Path.GetTempPath(),
            ["Storage:UploadSizeLimit"] = "10",
            ["ThirdPartyApplications:0:ApplicationId"] = Guid.NewGuid().ToString(),
            ["ThirdPartyApplications:0:ApplicationName"] = "TaskCapture",
            ["ThirdPartyApplications:0:Key"] = TaskCaptureKey,
            ["ThirdPartyApplications:0:Duration"] = "1",
        };
        foreach (var setting in settings ?? new Dictionary<string, string>())
        {
            values[setting.Key] = setting.Value;
        }

        var args = values.Select(setting => $"--{setting.Key}={setting.Value}").ToArray();
        // The program sets Json.NET's process-wide defaults at start-up; the other parts' tests in
        // this process keep theirs (the P231 tests run apart, see WebApiProgramTests).
        var jsonDefaults = JsonConvert.DefaultSettings;
        var host = Program.CreateHostBuilder(args)
            .ConfigureWebHost(web =>
            {
                web.UseTestServer();
                web.ConfigureTestServices(services =>
                {
                    services.Configure<HostOptions>(options => options.BackgroundServiceExceptionBehavior = BackgroundServiceExceptionBehavior.Ignore);
                    services.AddTransient(s => new OperationsDbContext(s.GetRequiredService<IContextPropertiesProvider>(), operationsOptions));
                });
            })
            .Build();
        await host.StartAsync();
        JsonConvert.DefaultSettings = jsonDefaults;
        using (var context = host.Services.GetRequiredService<OperationsDbContext>())
        {
            context.Database.EnsureCreated();
        }

        return new WebApiHost(host);
    }
}
