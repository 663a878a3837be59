using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Models;
using UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.Contracts.DocumentationSearch.Interfaces;

/// <summary>
/// Answers a question from the product documentation through autopilot.
/// </summary>
public interface IDocumentationSearchService : IWithObservableAvailability
{
    Task<DocumentationSearchResponseModel> DocumentationSearchWithAutopilot(string question, CancellationToken cancellationToken = default);

    Task RefreshConnectionStatus();
}

/// <summary>
/// Shows the documentation search panel in the autopilot panel while a project is loaded and the search is available.
/// </summary>
public interface IDocumentationSearchPanelManager
{
}
