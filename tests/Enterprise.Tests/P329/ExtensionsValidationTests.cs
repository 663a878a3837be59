using System;
using System.Diagnostics;
using System.IO;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.PluginBootstrap;
using Xunit;

namespace Enterprise.Tests.P329;

/// <summary>
/// The program started as its README starts it (a process of its own, since it sets the domain's
/// configuration file and flavor), on a server folder made by each test.
/// </summary>
public class ExtensionsValidationTests : IDisposable
{
    private readonly string _server = Directory.CreateTempSubdirectory("p329").FullName;

    private string Config => Path.Combine(_server, "UiPath.Orchestrator.dll.config");

    public void Dispose() => Directory.Delete(_server, true);

    private static (int Code, string Out, string Error) Run(params string[] args)
    {
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "UiPath.Orchestrator.Setup.ExtensionsValidation.dll"));
        foreach (var arg in args)
        {
            start.ArgumentList.Add(arg);
        }

        using var process = Process.Start(start)!;
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        return (process.ExitCode, output.Result, error);
    }

    private void WriteConfig(string plugins, params string[] nlogExtensions) => File.WriteAllText(Config,
        "<?xml version=\"1.0\"?><configuration><appSettings>" + plugins + "</appSettings>" +
        "<nlog xmlns=\"http://www.nlog-project.org/schemas/NLog.xsd\"><extensions>" + string.Concat(nlogExtensions) + "</extensions></nlog></configuration>");

    private string Folder(string name) => Directory.CreateDirectory(Path.Combine(_server, name)).FullName;

    private static void CopyAssembly(Type type, string folder) =>
        File.Copy(type.Assembly.Location, Path.Combine(folder, Path.GetFileName(type.Assembly.Location)));

    [Fact]
    public void Extensions_named_by_the_configuration_and_its_flavor_load()
    {
        CopyAssembly(typeof(ConfigurationSettingsProvider), _server);
        CopyAssembly(typeof(AssemblyValidator), Folder("secure-stores"));
        WriteConfig("<add key=\"Plugins.SecureStores.Path\" value=\"secure-stores\" />",
            "<add assembly=\"UiPath.Orchestrator.Configuration\" />");
        var flavors = Path.Combine(_server, "Flavors.json");
        File.WriteAllText(flavors, "{\"cloud\":{\"appSettings\":{\"Plugins.SecureStores\":\"UiPath.Orchestrator.PluginBootstrap.dll\"}}}");

        var (code, output, error) = Run("-c", Config, "--flavor", "Cloud", "--flavors-path", flavors);

        Assert.Equal("", error);
        Assert.Equal(0, code);
        Assert.Equal("Extensions validation complete.", output.Trim());
    }

    [Fact]
    public void Broken_or_missing_extensions_fail_each_named_unless_excluded()
    {
        var nlog = Folder("nlog");
        var plugins = Folder("plugins");
        File.WriteAllText(Path.Combine(plugins, "Broken.dll"), "not an assembly");
        CopyAssembly(typeof(AssemblyValidator), plugins);
        WriteConfig("<add key=\"Plugins.SecureStores\" value=\"Broken.dll, UiPath.Orchestrator.PluginBootstrap.dll\" />",
            "<add assembly=\"NLog.Targets.Missing\" />", "<add assemblyFile=\"Custom/NLog.Targets.Other.dll\" />");

        var failed = Run("-c", Config, "--nlog-extensions-path", nlog, "--plugins-path", plugins);

        Assert.Equal(255, failed.Code);
        Assert.Equal("", failed.Out);
        var lines = failed.Error.Trim().Split(Environment.NewLine);
        Assert.Equal(3, lines.Length);
        Assert.Contains(Path.Combine(nlog, "NLog.Targets.Missing.dll"), lines[0]);
        Assert.Contains(Path.Combine(nlog, "Custom", "NLog.Targets.Other.dll"), lines[1]);
        Assert.Contains("Broken.dll' is not a valid assembly", lines[2]);

        var excluded = Run("-c", Config, "--nlog-extensions-path", nlog, "--plugins-path", plugins,
            "--excluded-extensions", "broken.dll,NLog.Targets.Missing,NLog.Targets.Other");

        Assert.Equal(0, excluded.Code);
    }

    [Fact]
    public void Plug_in_dependencies_are_found_beside_it_else_its_types_fail()
    {
        var plugins = Folder("plugins");
        File.Copy(Path.Combine(AppContext.BaseDirectory, "UiPath.Orchestrator.FeatureFlag.LaunchDarkly.dll"), Path.Combine(plugins, "UiPath.Orchestrator.FeatureFlag.LaunchDarkly.dll"));
        WriteConfig("<add key=\"Plugins.SecureStores\" value=\"UiPath.Orchestrator.FeatureFlag.LaunchDarkly.dll\" />");

        var failed = Run("-c", Config);

        Assert.Equal(255, failed.Code);
        Assert.Contains("UiPath.Orchestrator.FeatureFlag.LaunchDarkly.dll' could not load its types", failed.Error);

        foreach (var dependency in new[] { "UiPath.Orchestrator.Core.dll", "LaunchDarkly.ServerSdk.dll" })
        {
            File.Copy(Path.Combine(AppContext.BaseDirectory, dependency), Path.Combine(plugins, dependency));
        }

        Assert.Equal(0, Run("-c", Config).Code);
    }

    [Fact]
    public void Missing_arguments_or_configuration_file_fail()
    {
        var noArguments = Run();
        Assert.Equal(255, noArguments.Code);
        Assert.EndsWith("Invalid arguments.", noArguments.Error.Trim());

        var noFile = Run("-c", Config);
        Assert.Equal(255, noFile.Code);
        Assert.StartsWith($"Extensions validation failed: Configuration file '{Config}' was not found.", noFile.Error);
    }
}
