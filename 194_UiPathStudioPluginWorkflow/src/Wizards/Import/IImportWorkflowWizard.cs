using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System;
using UiPath.Studio.App.Desktop.Analytics;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.Wizards.Import;

namespace UiPath.Studio.Plugin.Workflow.Wizards.Import;

public interface IImportWorkflowWizard
{

}
