
using UiPath.Activities.Contracts.CodeAnalysis;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Linq;
using System;
using UiPath.CoreIpc;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Validation;
using UiPath.Studio.Contracts.State;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IResettable
{
    Command SaveCommand { get; }

    IValidationResult ApplyRule(Dictionary<string, object> propertiesValues);
}
