using System;
using System.IO;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Enterprise.Tests.P217;

public sealed class ProvisionerProgramTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("p217-").FullName;
    private readonly string _appSettingsPath;
    private readonly string _protectedPath;

    public ProvisionerProgramTests()
    {
        _appSettingsPath = Path.Combine(_folder, "appsettings.json");
        _protectedPath = Path.Combine(_folder, "appsettings.protected.json");
        File.WriteAllText(_appSettingsPath, """
            {
              "Orchestrator": { "Url": "https://orchestrator.test", "ClientSecret": "orchestrator-secret" },
              "Database": { "ConnectionStrings": { "testmanagementhub": "Server=db;Database=tm;Encrypt=false" } },
              "Storage": { "Location": "/data", "UploadSizeLimit": 10 },
              "Security": { "DataEncryptionKey": "data-key" }
            }
            """);
        File.WriteAllText(_protectedPath, "{}");
    }

    public void Dispose() => Directory.Delete(_folder, true);

    private (int ExitCode, string Output, string Error) Run(params string[] args) => ProvisionerCli.Run(_folder, args);

    private JObject AppSettings => JObject.Parse(File.ReadAllText(_appSettingsPath));

    private JObject Protected => JObject.Parse(File.ReadAllText(_protectedPath));

    [Fact]
    public void EncryptorMovesTheSecretsEncryptedIntoTheProtectedFileAndBack()
    {
        Assert.Equal(0, Run("encryptor", "encrypt", _appSettingsPath).ExitCode);

        Assert.Equal("DpapiMachine", (string)AppSettings["EncryptionType"]);
        Assert.Null(AppSettings["Orchestrator"]!["ClientSecret"]);
        Assert.Null(AppSettings["Database"]);
        Assert.Equal(10, (int)AppSettings["Storage"]!["UploadSizeLimit"]!);
        var encryptedSecret = (string)Protected["Orchestrator"]!["ClientSecret"];
        Assert.False(string.IsNullOrEmpty(encryptedSecret));
        Assert.NotEqual("orchestrator-secret", encryptedSecret);
        Assert.Equal(17, Run("encryptor", "encrypt", _appSettingsPath).ExitCode);

        Assert.Equal(0, Run("encryptor", "decrypt", _appSettingsPath).ExitCode);

        Assert.Equal("orchestrator-secret", (string)Protected["Orchestrator"]!["ClientSecret"]);
        Assert.Equal("Server=db;Database=tm;Encrypt=false", (string)Protected["Database"]!["ConnectionStrings"]!["testmanagementhub"]);
        Assert.Equal("data-key", (string)Protected["Security"]!["DataEncryptionKey"]);
        Assert.Equal(18, Run("encryptor", "decrypt", _appSettingsPath).ExitCode);
    }

    [Fact]
    public void ObfuscatorSelfEncryptsTheSettingsAndItsTextsComeBack()
    {
        Assert.Equal(0, Run("obfuscator", "obfuscate", "appsettings", _appSettingsPath).ExitCode);

        Assert.Equal("SelfEncrypted", (string)AppSettings["EncryptionType"]);
        Assert.NotEqual("data-key", (string)Protected["Security"]!["DataEncryptionKey"]);
        Assert.Equal(17, Run("obfuscator", "obfuscate", "appsettings", _appSettingsPath).ExitCode);
        Assert.Equal(18, Run("encryptor", "decrypt", _appSettingsPath).ExitCode);

        Assert.Equal(0, Run("obfuscator", "deobfuscate", "appsettings", _appSettingsPath).ExitCode);
        Assert.Equal("data-key", (string)Protected["Security"]!["DataEncryptionKey"]);

        var obfuscated = Run("obfuscator", "obfuscate", "text", "p@ss wörd").Output.Trim().Split('\n')[^1].Trim();
        Assert.NotEqual("p@ss wörd", obfuscated);
        Assert.EndsWith("p@ss wörd", Run("obfuscator", "deobfuscate", "text", obfuscated).Output.Trim());
    }

    [Fact]
    public void MissingSettingsFilesAndBadArgumentsGiveTheirErrorCodes()
    {
        var missing = Path.Combine(_folder, "missing.json");

        Assert.Equal(1, Run("install", "--appSettingsPath", missing, "-iu", "https://id.test", "-ou", "https://o.test", "-tmu", "https://tm.test").ExitCode);
        Assert.Equal(1, Run("update", "--appSettingsPath", missing).ExitCode);
        Assert.Equal(1, Run("encryptor", "encrypt", missing).ExitCode);
        Assert.Equal(3, Run("register", "third-party-s2sclient", "--identityUrl", "not a url", "--clientScopes", "TM.Projects", "-iit", "token").ExitCode);
        var languageError = Run("encryptor", "encrypt", _appSettingsPath, "--language", "-3");
        Assert.Equal(21, languageError.ExitCode);
        Assert.Contains("ARG_ERR_LANG_ID_NOT_FOUND", languageError.Error);
        Assert.Equal(21, Run("encryptor", "encrypt", _appSettingsPath, "--language", "abc").ExitCode);
        Assert.Null(AppSettings["EncryptionType"]);
        // With a known language the command's own failure keeps its code.
        Assert.Equal(1, Run("encryptor", "encrypt", missing, "--language", "1033").ExitCode);
        Assert.Equal(26, Run("register", "identity-resources", "-iu", "https://id.test", "-tmu", "https://tm.test", "-iit", "token").ExitCode);
    }

    [Fact]
    public void DatabaseCommandsTakeExactlyOneConnectionSource()
    {
        var connectionStringFile = Path.Combine(_folder, "connection.txt");

        Assert.Equal(14, Run("database", "get-lastmigration").ExitCode);
        Assert.Equal(22, Run("database", "get-lastmigration", "-cs", "Server=db", "--appSettingsPath", _appSettingsPath).ExitCode);
        Assert.Equal(30, Run("database", "update", "--connectionStringFile", connectionStringFile).ExitCode);
        File.WriteAllText(connectionStringFile, "Server=db");
        Assert.Equal(29, Run("database", "update", "-csf", connectionStringFile, "-cs", "Server=db").ExitCode);

        // A server that can't be reached: the command's own catch-all error (11000, which the
        // system cuts to its low byte as an exit code).
        const string unreachableServer = "Server=127.0.0.1,1;Database=tm;Connect Timeout=1;Encrypt=false";
        var unreachable = Run("database", "get-lastmigration", "-cs", unreachableServer);
        Assert.Equal(11000 & 0xFF, unreachable.ExitCode);
        Assert.Contains("Error 11000 (ERR_UNCAUGHT)", unreachable.Error);
        // The migration runner is built (its assemblies from the program's folder: only the one
        // that no part holds is missing) and fails on the server itself.
        Assert.Single(unreachable.Output.Split('\n'), line => line.StartsWith("Cannot load assembly"));
        using var connection = new Microsoft.Data.SqlClient.SqlConnection(unreachableServer);
        Assert.Contains($"Uncaught exception: {Assert.Throws<Microsoft.Data.SqlClient.SqlException>(() => connection.Open()).Message}", unreachable.Output);
    }

    [Fact]
    public void RegisterProvisionsTheIdentityResourcesAndThirdPartyClients()
    {
        using var identityServer = new FakeIdentityServer();

        var resources = Run("register", "identity-resources", "-iu", identityServer.Url, "-tmu", "https://tm.test",
            "-iit", "install-token", "-tms2scsecret", "s2s-secret");

        Assert.Equal(0, resources.ExitCode);
        Assert.True(identityServer.ApiResources.ContainsKey("TestManager"));
        Assert.Equal(new[] { "s2s-secret" }, identityServer.Clients["389BA8E9-3699-41C0-9747-CB58472DFA4D"]["ClientSecrets"]!.Values<string>());
        Assert.Equal(new[] { "https://tm.test/api/signin-oidc" }, identityServer.Clients["853E322B-88F0-4B3C-9D72-63C76DF690AD"]["RedirectUris"]!.Values<string>());
        Assert.True(identityServer.Clients.ContainsKey("2127CA87-FA6C-4200-85D2-8567FF536C8E"));

        var thirdParty = Run("register", "third-party-s2sclient", "-iu", identityServer.Url, "--clientScopes", "TM.Projects",
            "-cid", "reporting", "-csecret", "reporting-secret", "-iit", "install-token");
        Assert.Equal(0, thirdParty.ExitCode);
        Assert.Contains("ClientSecret: reporting-secret", thirdParty.Output);
        Assert.Equal(23, Run("register", "third-party-s2sclient", "-iu", identityServer.Url, "--clientScopes", "TM.Projects",
            "-cid", "reporting", "-iit", "install-token").ExitCode);
    }

    [Theory]
    [InlineData(true, "S2S")]
    [InlineData(false, "NoAuthentication")]
    public void IdentityResources214FeatureRegistersTheClientsAndProbesOrchestratorForS2S(bool issuesTokens, string authenticationMethod)
    {
        using var identityServer = new FakeIdentityServer { IssuesTokens = issuesTokens };
        File.WriteAllText(_appSettingsPath, $$"""
            {
              "Basic": { "FrontendUrl": "https://tm.test" },
              "UiPath.TestManagementHub.IdentityServer": { "Authority": "{{identityServer.Url}}" },
              "Orchestrator": { "Url": "{{identityServer.Url}}", "AuthenticationMethod": "Active" }
            }
            """);

        var result = Run("feature", "identity-resources-21-4", "enable", "-asp", _appSettingsPath, "-iit", "install-token");

        Assert.True(result.ExitCode == 0, result.Output + result.Error);
        Assert.True(identityServer.ApiResources.ContainsKey("TestManager"));
        var settings = AppSettings;
        Assert.Equal("389BA8E9-3699-41C0-9747-CB58472DFA4D", (string)settings["Orchestrator"]!["ClientId"]);
        Assert.False(string.IsNullOrEmpty((string)settings["Orchestrator"]!["ClientSecret"]));
        Assert.Equal("853E322B-88F0-4B3C-9D72-63C76DF690AD", (string)settings["UiPath.TestManagementHub.IdentityServer"]!["IdentityServerClientId"]);
        Assert.Equal(authenticationMethod, (string)settings["Orchestrator"]!["AuthenticationMethod"]);
        Assert.Equal(0, Run("feature", "identity-resources-21-4", "disable", "-asp", _appSettingsPath, "-iit", "install-token").ExitCode);
    }
}
