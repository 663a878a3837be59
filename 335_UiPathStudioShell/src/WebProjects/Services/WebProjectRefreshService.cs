/*
 * Saves all open documents, refreshes the given web project, and then reloads the current project
 * when one is open, awaiting each step in that order.
 */
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Shell.WebProjects.Models;

namespace UiPath.Studio.Shell.WebProjects.Services
{
    internal sealed class WebProjectRefreshService : IWebProjectRefreshService
    {
        private readonly IWebProjectService _webProjectService;
        private readonly IDocumentService _documentService;
        private readonly IProjectService _projectService;

        public WebProjectRefreshService(IWebProjectService webProjectService,
            IDocumentService documentService,
            IProjectService projectService)
        {
            _webProjectService = webProjectService;
            _documentService = documentService;
            _projectService = projectService;
        }

        public async Task RefreshAsync(WebProject webProject)
        {
            // Saving comes first so that the refresh and the reload see every edit on disk.
            await _documentService.SaveAll();
            await _webProjectService.RefreshAsync(webProject);
            if (_projectService.CurrentProject != null)
            {
                // Skipped when no project is open.
                await _projectService.ReloadCurrentProject(true);
            }
        }
    }
}
