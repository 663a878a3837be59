using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;

/// <summary>
/// The project process's whole-project code analysis: started or cancelled by the shell, which hears of its
/// progress and result through <see cref="ICodeProjectShellEndpoint"/>.
/// </summary>
public interface ICodeAnalyzeProjectEndpoint
{
    Task<Void> AnalyzeProjectAsync();

    Task<Void> CancelAnalyzeProject();
}
