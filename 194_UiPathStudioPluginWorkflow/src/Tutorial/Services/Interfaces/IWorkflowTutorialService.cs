using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Activities;
using System.Linq;
using System.Windows;
using System;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling.Wrappers;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Tutorial.Services.Model;

namespace UiPath.Studio.Plugin.Workflow.Tutorial.Services.Interfaces;

public interface IWorkflowTutorialService
{
    FindActivityResult FindActivity(FindActivityArgs args);

    PropertyInfo GetActivityProperty(FindActivityArgs args, string propertyName);

    void TryEnsureLiteral(FindActivityArgs args, string propertyName);

    bool TryScrollIntoView(FindActivityArgs args, bool setAsSelectedItem = false);
}
