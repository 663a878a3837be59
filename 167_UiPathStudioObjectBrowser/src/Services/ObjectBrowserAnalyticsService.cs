using System;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Shared.Threading;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Governance;

namespace UiPath.Studio.ObjectBrowser.Services
{
    /// <summary>
    /// When a project opens, reports how many objects of each kind its own library holds, unless sending the
    /// UI descriptors is turned off (by the user or a policy).
    /// </summary>
    internal class ObjectBrowserAnalyticsService : IObjectBrowserAnalyticsService
    {
        private const string ProjectObjectsEvent = "ObjectBrowser_ProjectObjects";

        private readonly IObjectBrowserShellService _browserService;
        private readonly IObjectBrowserGovernanceService _governanceService;
        private readonly ITelemetryProvider _telemetryProvider;

        public ObjectBrowserAnalyticsService(IProjectService projectService, IObjectBrowserShellService browserService,
            IObjectBrowserGovernanceService governanceService, ITelemetryProvider telemetryProvider)
        {
            _browserService = browserService;
            _governanceService = governanceService;
            _telemetryProvider = telemetryProvider;
            projectService.ProjectOpened += (_, __) => ReportProjectObjectsAsync().DoNotAwait();
        }

        private async Task ReportProjectObjectsAsync()
        {
            if (!_governanceService.SendUiDescriptors.Value)
            {
                return;
            }

            try
            {
                var source = _browserService.GetLocalSource();
                if (source == null)
                {
                    return;
                }

                var objects = await _browserService.GetObjectsRecursiveAsync(source) ?? Array.Empty<Models.ObjectModel>();
                var counts = objects.GroupBy(o => o.Type ?? string.Empty)
                    .Select(g => (Name: g.Key, Value: (object)g.Count()))
                    .ToArray();
                _telemetryProvider.FireEvent(ProjectObjectsEvent, counts);
            }
            catch (Exception ex)
            {
                Trace.TraceError($"{nameof(ObjectBrowserAnalyticsService)}: {ex.Message}");
            }
        }
    }
}
