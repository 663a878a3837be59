using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using UiPath.ResourceCatalogService.CLI;
using Xunit;

namespace Enterprise.Tests.P184;

/// <summary>
/// The command line from its Main, as `dotnet run` starts it. No SQL Server is reachable here: the
/// database verbs meet a closed port on this machine and end with their own exit codes.
/// </summary>
public sealed class ProgramTests : IDisposable
{
    private const string NoServer = "Server=127.0.0.1,1;Database=rcs;User Id=sa;Password=p;Connect Timeout=1";
    private readonly string _dir = Directory.CreateTempSubdirectory("p184").FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    private string SettingsFile => Path.Combine(_dir, "appsettings.Production.json");

    [Fact]
    public async Task Init_config_writes_the_production_settings_once()
    {
        var args = new[] { "init-config", "-c", "Server=db;Database=rcs;User Id=u;Password=p", "-i", "https://id.local", "--orch-url", "https://orch.local", "-o", _dir };

        Assert.Equal(Program.SuccessCode, await Program.Main(args));

        var settings = JObject.Parse(File.ReadAllText(SettingsFile));
        var connection = (string)settings["ConnectionStrings"]["DefaultConnection"];
        Assert.Contains("Encrypt=False", connection);
        Assert.Equal(connection, (string)settings["MessageBroker"][0]["ConnectionString"]);
        Assert.False((bool)settings["MessageBroker"][0]["Enabled"]);
        Assert.Equal(("https://id.local", "https://id.local", "https://id.local"),
            ((string)settings["OAuthConfig"]["Authority"], (string)settings["Authentication"]["Authority"], (string)settings["ApiResourceAuth"]["Authority"]));
        Assert.Equal("https://orch.local", (string)settings["Orchestrator"]["OrchestratorUrl"]);

        Assert.Equal(Program.DefaultErrorCode, await Program.Main(args));
    }

    [Fact]
    public async Task Update_config_replaces_the_authorities_and_address_and_keeps_the_rest()
    {
        var update = new[] { "update-config", "-i", "https://id2.local", "--orch-url", "https://orch2.local", "-o", _dir };
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(update));

        await Program.Main(new[] { "init-config", "-c", "Server=db;Database=rcs", "-i", "https://id.local", "--orch-url", "https://orch.local", "-o", _dir });
        Assert.Equal(Program.SuccessCode, await Program.Main(update));

        var settings = JObject.Parse(File.ReadAllText(SettingsFile));
        Assert.Equal("https://id2.local", (string)settings["Authentication"]["Authority"]);
        Assert.Equal("https://id2.local", (string)settings["ApiResourceAuth"]["Authority"]);
        Assert.Equal("https://id.local", (string)settings["OAuthConfig"]["Authority"]);
        Assert.Equal("https://orch2.local", (string)settings["Orchestrator"]["OrchestratorUrl"]);
        Assert.StartsWith("Data Source=db", (string)settings["ConnectionStrings"]["DefaultConnection"]);
    }

    [Fact]
    public async Task Help_succeeds_and_argument_errors_end_with_minus_one()
    {
        Assert.Equal(Program.SuccessCode, await Program.Main(new[] { "--help" }));
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(new[] { "init-config", "-c", "Server=db" }));
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(new[] { "unknown-verb" }));
    }

    [Fact]
    public async Task Migrate_needs_a_connection_and_reports_an_unreadable_schema_as_minus_thirty()
    {
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(Array.Empty<string>()));

        // No verb is migrate; with a config folder (relative here) the connection comes from its rcsConnectionString file.
        File.WriteAllText(Path.Combine(_dir, "rcsConnectionString"), NoServer);
        Assert.Equal(-30, await Program.Main(new[] { "-f", Path.GetRelativePath(Environment.CurrentDirectory, _dir) }));
        Assert.Equal(-30, await Program.Main(new[] { "migrate", "-c", NoServer }));
    }

    [Fact]
    public async Task Last_migration_ends_with_minus_one_when_the_server_is_unreachable()
    {
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(new[] { "last-migration", "-c", NoServer }));
    }

    [Fact]
    public async Task Import_data_checks_its_options_and_source_type_and_reports_a_failed_import()
    {
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(new[] { "import-data", "-t", "orchestrator" }));
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(new[] { "import-data", "-t", "ledger", "-c", NoServer, "-s", NoServer }));
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(new[] { "import-data", "-t", "ORCH", "-c", NoServer, "-s", NoServer }));
    }

    [Fact]
    public async Task Import_data_with_only_a_source_connection_ends_with_minus_one()
    {
        Assert.Equal(Program.DefaultErrorCode, await Program.Main(new[] { "import-data", "-t", "orchestrator", "-s", NoServer }));
    }
}
