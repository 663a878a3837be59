/*
 * Runs the external activity compiler executable from a given folder with an options file and
 * awaits its exit. It throws FileNotFoundException when the executable is absent and
 * InvalidOperationException on a non-zero exit code.
 */
using System.Diagnostics;

namespace UiPath.CodedWorkflowsApiGenerator.Utils;

public static class ProcessUtils
{
    private const string CompilerExecutable = $"UiPath.ActivityCompiler.CommandLine.exe";

    public static async Task RunCompilerProcessAsync(string tempFile, string currentPath)
    {
        var workingDirectory = Path.Combine(currentPath, CompilerExecutable);
        if (!File.Exists(workingDirectory))
        {
            throw new FileNotFoundException($"The activity compiler {CompilerExecutable} is not in {currentPath}, so the generated workflows are not compiled.", workingDirectory);
        }

        // The options path is quoted so that a path containing spaces reaches the compiler as one
        // argument.
        var arguments = $"studio --optionsFile \"{tempFile}\"";

        var processStartInfo =
            new ProcessStartInfo(workingDirectory)
            {
                Arguments = arguments,
                WorkingDirectory = currentPath,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = System.Text.Encoding.UTF8,
                StandardErrorEncoding = System.Text.Encoding.UTF8,
                CreateNoWindow = true,
                UseShellExecute = false,
            };

        using (var process = new Process
         {
             EnableRaisingEvents = true,
             StartInfo = processStartInfo
         })
        {
            // A non-zero exit code means the compile failed, so an error is raised.
            var exitCode = await RunProcessAsync(process);
            if (exitCode != 0)
            {
                throw new InvalidOperationException($"Compiler process exited with code {exitCode}.");
            }
        }
    }

    private static async Task<int> RunProcessAsync(Process process)
    {
        var tcs = new TaskCompletionSource<int>();

        // The handler is attached before Start, so the exit cannot be missed. It only fires
        // because the caller set EnableRaisingEvents.
        process.Exited += (sender, args) =>
        {
            tcs.SetResult(process.ExitCode);
        };

        process.Start();
        // Both pipes are redirected, and these asynchronous reads keep draining them so the
        // compiler does not block on a full buffer. The lines read are not kept anywhere.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();

        var exitCode = await tcs.Task;

        // The parameterless WaitForExit after the exit event also waits for the redirected output
        // reads to finish before the process is disposed.
        process.WaitForExit();

        return exitCode;
    }
}
