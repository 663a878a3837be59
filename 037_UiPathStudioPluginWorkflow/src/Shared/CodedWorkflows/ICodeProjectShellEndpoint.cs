using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.Shared.CodedWorkflows;

/// <summary>
/// The shell's side of the project analysis contract: the project process reports how many files a
/// whole-project analysis has done, then its result (it comes with the handshake of
/// <see cref="ICodeAnalyzeProjectEndpoint"/>).
/// </summary>
public interface ICodeProjectShellEndpoint
{
    Task<Void> OnProjectAnalyzeUpdate(int processedItems);

    Task<Void> OnProjectAnalyzeFinished(ItemValidationResult result);
}
