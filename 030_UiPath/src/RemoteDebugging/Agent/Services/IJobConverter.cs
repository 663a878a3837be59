/*
 * Maps job start options from remote project paths to a local folder; ProjectSetupService calls
 * Setup with both folders before it converts options or lists compilation assemblies.
 */
using UiPath.Executor.Debugger.Client.Models;
using UiPath.RemoteDebugging.Agent.Models;

namespace UiPath.RemoteDebugging.Agent.Services;

public interface IJobConverter
{
    void Setup(string localProjectFolder, string remoteProjectFolder);

    void ConvertExecutionStartOptionsToLocal(ExecutionStartOptionsSlim startOptions);

    List<CompilationAssembly> GetCompilationAssemblies(ExecutionStartOptionsSlim startOptions);
}
