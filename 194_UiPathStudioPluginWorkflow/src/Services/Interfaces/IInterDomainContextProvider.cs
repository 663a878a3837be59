using UiPath.Service.Api;
using UiPath.Studio.Analytics;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IInterDomainContextProvider
{
    AnalyticsContext GetAnalyticsContext();

    void SetCurrentProjectName(string projectName);
}
