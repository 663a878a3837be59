using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Setup.PackagesMigration;
using Xunit;

namespace Enterprise.Tests.P322;

public class PackagesMigrationTests : IDisposable
{
    private readonly string _root = Path.Combine(Path.GetTempPath(), "p322-" + Guid.NewGuid().ToString("N"));

    public PackagesMigrationTests() => Directory.CreateDirectory(_root);

    public void Dispose() => Directory.Delete(_root, true);

    private string Package(string folder, string id, string version)
    {
        Directory.CreateDirectory(folder);
        var path = Path.Combine(folder, $"{id}.{version}.nupkg");
        using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
        using (var writer = new StreamWriter(zip.CreateEntry(id + ".nuspec").Open()))
            writer.Write($"<?xml version=\"1.0\"?><package xmlns=\"http://schemas.microsoft.com/packaging/2013/05/nuspec.xsd\"><metadata><id>{id}</id><version>{version}</version></metadata></package>");
        return path;
    }

    private sealed class Output : IMigrationOutput
    {
        public readonly List<string> Errors = new();
        public void WriteInfo(string message) { }
        public void WriteWarning(string message) { }
        public void WriteError(string message, Exception ex = null) { lock (Errors) Errors.Add(message); }
    }

    [Fact]
    public async Task Activities_verb_stores_default_libraries_under_the_destination()
    {
        var source = Path.Combine(_root, "src");
        Package(source, "My.Lib", "1.2.0.0");
        var dest = Path.Combine(_root, "dest");

        var code = await EntryPoint("activities", "--application-path", _root, "--destination-path", dest, "--source-folder", source);

        Assert.Equal(0, code);
        Assert.True(File.Exists(Path.Combine(dest, "Orchestrator-host", "Libraries", "My.Lib", "My.Lib.1.2.0.nupkg")));
    }

    [Fact]
    public async Task Start_verb_migrates_both_feeds_and_encodes_failures_in_the_exit_code()
    {
        var processes = Path.Combine(_root, "processes");
        var libraries = Path.Combine(_root, "libraries");
        Package(processes, "Proc", "2.0.1");
        Package(libraries, "Lib", "1.0.0");
        File.WriteAllText(Path.Combine(libraries, "Broken.nupkg"), "not a zip");
        var dest = Path.Combine(_root, "dest");

        var code = await EntryPoint("start", "--application-path", _root, "--connection-string", "unused", "--storage-type", "FileSystem",
                                    "--storage-location", "RootPath=" + dest, "--processes-path", processes, "--libraries-path", libraries,
                                    "--first-tenant", "0", "--last-tenant", "0", "--instance-key", "k1", "--workers", "2", "--silent");

        Assert.Equal(-101, code);
        Assert.True(File.Exists(Path.Combine(dest, "Orchestrator-k1", "Processes", "Proc", "Proc.2.0.1.nupkg")));
        Assert.True(File.Exists(Path.Combine(dest, "Orchestrator-k1", "Libraries", "Lib", "Lib.1.0.0.nupkg")));
    }

    [Fact]
    public async Task Bad_arguments_and_unsupported_storage_give_minus_one()
    {
        Assert.Equal(-1, await EntryPoint("nosuchverb"));
        Assert.Equal(-1, await EntryPoint("start", "--application-path", _root, "--connection-string", "x", "--storage-type", "Azure",
                                          "--storage-location", "x", "--processes-path", _root, "--libraries-path", _root, "--last-tenant", "0"));
    }

    [Fact]
    public async Task Retrying_leaves_packages_already_stored()
    {
        var source = Path.Combine(_root, "src");
        Package(source, "Lib", "1.0.0");
        var dest = Path.Combine(_root, "dest");
        var stored = Path.Combine(dest, "Orchestrator-host", "Libraries", "Lib", "Lib.1.0.0.nupkg");
        Directory.CreateDirectory(Path.GetDirectoryName(stored));
        File.WriteAllText(stored, "kept");

        var config = MigrationConfiguration.FromValues(null, _root, null, "FileSystem", "RootPath=" + dest, null, null);
        config.Retrying = true;
        var process = new MigrationProcess(config).FromLocalSource(source, _root).TenantsInRange(0, 0).FeedNames(new[] { "Libraries" }).WithOutput(new Output());
        await process.InitializeAsync();
        await process.ExecuteAsync();

        Assert.Equal(1, process.Stats.TotalMigrated);
        Assert.Equal("kept", File.ReadAllText(stored));
    }

    private sealed class Listing : HttpMessageHandler
    {
        public readonly Dictionary<string, string> Bodies = new();
        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) =>
            Task.FromResult(Bodies.TryGetValue(request.RequestUri.AbsoluteUri, out var body)
                ? new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(body, Encoding.UTF8) }
                : new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("<html>not found</html>") });
    }

    [Fact]
    public async Task Cloud_source_takes_every_new_package_of_each_month_and_syncs_them_to_the_site()
    {
        var old = Package(Path.Combine(_root, "remote"), "Old", "1.0.0");
        var fresh = Package(Path.Combine(_root, "remote"), "Proc", "3.0.0");
        var tool = Package(Path.Combine(_root, "remote"), "Tool", "1.0.0");
        string Entry(string name, string mime, string href, string path, string created) =>
            $"{{\"name\":\"{name}\",\"size\":{new FileInfo(fresh).Length},\"mime\":\"{mime}\",\"href\":\"{href}\",\"path\":\"{path}\",\"crtime\":\"{created}\",\"mtime\":\"{created}\"}}";
        var handler = new Listing();
        const string tenantRoot = "http://proc.test/feed/Tenants/Host/";
        handler.Bodies[tenantRoot] = "[" + Entry("2020", "inode/directory", tenantRoot + "2020/", "", "2020-01-01T00:00:00Z") + "]";
        handler.Bodies[tenantRoot + "2020/"] = "[" + Entry("01", "inode/directory", tenantRoot + "2020/01/", "", "2020-01-01T00:00:00Z") + "]";
        handler.Bodies[tenantRoot + "2020/01/"] = "[" + Entry("Old.1.0.0.nupkg", "application/octet-stream", "http://proc.test/old", old.Replace("\\", "/"), "2019-01-01T00:00:00Z")
                                                  + "," + Entry("Proc.3.0.0.nupkg", "application/octet-stream", "http://proc.test/fresh", fresh.Replace("\\", "/"), "2020-02-01T00:00:00Z")
                                                  + "," + Entry("Tool.1.0.0.nupkg", "application/octet-stream", "http://proc.test/tool/fresh", tool.Replace("\\", "/"), "2020-03-01T00:00:00Z") + "]";
        handler.Bodies["http://proc.test/fresh"] = Convert.ToBase64String(File.ReadAllBytes(fresh));
        handler.Bodies["http://proc.test/tool/fresh"] = Convert.ToBase64String(File.ReadAllBytes(tool));
        using var http = new HttpClient(new DecodingHandler(handler));
        var site = Path.Combine(_root, "site");
        var output = new Output();

        var process = new MigrationProcess(MigrationConfiguration.FromValues(null, null, null, null, null, null, null))
            .FromCloudSource(http, "http://lib.test/feed", "http://proc.test/feed", "user", "secret")
            .ToCloudDestination("deploy.test", site, "user", "secret", "RootPath=.\\data")
            .TenantsInRange(0, 0).FeedNames(new[] { "Processes" }).ResumingFrom(new DateTimeOffset(2020, 1, 1, 0, 0, 0, TimeSpan.Zero)).WithOutput(output);
        await process.InitializeAsync();
        await process.ExecuteAsync();

        Assert.Empty(output.Errors);
        Assert.Equal(2, process.Stats.TotalMigrated);
        Assert.True(File.Exists(Path.Combine(site, "data", "Orchestrator-host", "Processes", "Proc", "Proc.3.0.0.nupkg")));
        Assert.True(File.Exists(Path.Combine(site, "data", "Orchestrator-host", "Processes", "Tool", "Tool.1.0.0.nupkg")));
        Assert.Equal("Basic", http.DefaultRequestHeaders.Authorization.Scheme);
    }

    // Package bodies travel base64 in the fake listing host so that text and binary share one dictionary.
    private sealed class DecodingHandler : DelegatingHandler
    {
        public DecodingHandler(HttpMessageHandler inner) : base(inner) { }
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var response = await base.SendAsync(request, cancellationToken);
            if (request.RequestUri.AbsolutePath.EndsWith("/fresh"))
                response.Content = new ByteArrayContent(Convert.FromBase64String(await response.Content.ReadAsStringAsync()));
            return response;
        }
    }

    [Fact]
    public async Task Cloud_destination_refuses_an_absolute_root_path_and_counts_the_failure()
    {
        var source = Path.Combine(_root, "src");
        Package(source, "Lib", "1.0.0");
        var output = new Output();
        var process = new MigrationProcess(MigrationConfiguration.FromValues(null, null, null, null, null, null, null))
            .FromLocalSource(source, _root).ToCloudDestination("deploy.test", _root, "u", "p", "RootPath=/abs")
            .TenantsInRange(0, 0).FeedNames(new[] { "Libraries" }).WithOutput(output);
        await process.InitializeAsync();
        await process.ExecuteAsync();

        Assert.Equal(1, process.Stats.TotalFailed);
        Assert.Single(output.Errors);
    }

    private static Task<int> EntryPoint(params string[] args) =>
        UiPath.Orchestrator.Setup.PackagesMigration.Program.Main(args);
}
