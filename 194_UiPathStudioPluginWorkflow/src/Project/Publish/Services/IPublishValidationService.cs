using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System;
using UiPath.Project;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.Publish;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Components;
using UiPath.Studio.Plugin.Workflow.Project.Publish.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Governance;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowAnalyzer;
using UiPath.Studio.ProjectPackager.Publish.Services;

namespace UiPath.Studio.Plugin.Workflow.Project.Publish.Services;

public interface IPublishValidationService
{
    Task<bool> ValidateAsync(IWorkflowProjectModel projectModel, ValidationReason reason);
}
