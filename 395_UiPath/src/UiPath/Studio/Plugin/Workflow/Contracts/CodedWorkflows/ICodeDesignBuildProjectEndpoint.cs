using System.Threading.Tasks;
using Void = UiPath.Studio.Plugin.Workflow.Contracts.Services.Void;

namespace UiPath.Studio.Plugin.Workflow.Contracts.CodedWorkflows;

/// <summary>The project process's design-time build of the code files: its assembly's path (empty for none), and loading it.</summary>
public interface ICodeDesignBuildProjectEndpoint
{
    Task<Void> LoadDesignTimeAssembly();

    Task<string> GetDesignTimeAssembly();
}
