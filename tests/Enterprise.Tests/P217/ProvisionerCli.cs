using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Enterprise.Tests.P217;

/// <summary>
/// Runs the provisioning program from its own build output, as its README start does: it is
/// built on an earlier System.CommandLine than other parts that this test project references.
/// </summary>
internal static class ProvisionerCli
{
    private static readonly string ProgramPath = FindProgram();

    public static (int ExitCode, string Output, string Error) Run(string home, params string[] args)
    {
        var startInfo = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            // Started away from its own folder, as from an installer's.
            WorkingDirectory = home,
        };
        startInfo.ArgumentList.Add(ProgramPath);
        foreach (var arg in args)
        {
            startInfo.ArgumentList.Add(arg);
        }

        // The machine key ring of the settings encryption lives under the home folder.
        startInfo.Environment["HOME"] = home;

        using var process = Process.Start(startInfo)!;
        var error = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit(60_000);
        return (process.ExitCode, output, error.Result);
    }

    private static string FindProgram()
    {
        var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent!.Name;
        var root = new DirectoryInfo(AppContext.BaseDirectory);
        while (!root.GetFiles("Enterprise.sln").Any())
        {
            root = root.Parent!;
        }

        return Path.Combine(root.FullName, "217_UiPathTestManagerProvisionerCli", "bin", configuration, "net10.0",
            "UiPath.TestManager.Provisioner.Cli.dll");
    }
}
