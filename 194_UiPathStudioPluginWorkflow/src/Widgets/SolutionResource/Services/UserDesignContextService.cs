/*
 * Gathers the project id, solution id and tenant id once in InitializeAsync and exposes them as
 * read-only properties. They stay null until initialization runs. A failure is traced and
 * swallowed, and any values assigned before it are kept. For example, if GetSolution throws,
 * ProjectId is set while SolutionId and TenantId remain null.
 */
using System;
using System.Activities.ViewModels.Interfaces;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.OnlineServices.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Solutions;

namespace UiPath.Studio.Plugin.Workflow.Widgets.SolutionResource.Services
{
    internal class UserDesignContextService : IUserDesignContextService
    {
        private string _tenantId;
        private string _projectId;
        private string _solutionId;

        private readonly IProjectWrapper _projectWrapper;
        private readonly ISolutionServiceProjectEndpoint _solutionService;
        private readonly IConnectionSettingsService _connectionSettingsService;

        public UserDesignContextService(IProjectWrapper projectWrapper,
            ISolutionServiceProjectEndpoint solutionService, IConnectionSettingsService connectionSettingsService)
        {
            _projectWrapper                 = projectWrapper;
            _solutionService                = solutionService;
            _connectionSettingsService      = connectionSettingsService;
        }

        public async Task InitializeAsync()
        {
            try
            {
                _projectId = _projectWrapper.GetProjectId();

                var solution  =  await _solutionService.GetSolution();
                _solutionId = solution?.Id;

                var connectionSettings = await _connectionSettingsService.GetCurrentSettings();
                // A null settings object leaves the tenant id null instead of throwing.
                _tenantId = connectionSettings?.TenantId;
            }
            catch (Exception ex)
            {
                ex.Trace("Failed to determine user design context");
            }
        }

        public string TenantId => _tenantId;
        public string ProjectId => _projectId;
        public string SolutionId => _solutionId;
    }
}
