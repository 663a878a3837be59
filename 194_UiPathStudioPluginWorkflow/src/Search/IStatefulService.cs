using ReflectionMagic;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.ViewState;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using System;
using UiPath.Activities.Contracts.CommonScenarios;
using UiPath.Shared.Events;
using UiPath.Shared;
using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.App.Desktop.TreeNodes;
using UiPath.Studio.App.Search;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.CommonScenarios.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Navigation.Services;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Search;
using UiPath.Studio.Plugin.Workflow.Shared.Services;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Toolbox.TypeCache;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Search;

public interface IStatefulService
{
    event EventHandler<SearchResult[]> ResultsReceived;

    AppDomainAwaitable<bool> ExecuteResult(SearchResultId searchResultId, Shared.Search.ActivitySearchContext searchContext);

    AppDomainAwaitable<bool> FocusResult(DesignerLocalizedSearchResultId searchResultId);

    AppDomainAwaitable<bool> GetActiveDesignerSearchResults(SearchParameters searchParameters, string activeWorkflowId, string projectRootPath);

    AppDomainAwaitable<bool> GetSearchResults(SearchParameters searchParameters, string[] workflowIds, string projectRootPath);

    void ClearState();
}
