using System.Activities.Presentation.Model;
using System.Activities;
using System.Diagnostics;
using System.IO.Abstractions;
using System.Linq;
using System;
using UiPath.Activities.Contracts.Services;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

public interface IWorkbookApplicationService
{
    TokenizableTypeInfo WorkbookTypeInfo { get; }

    WorkflowTypeDefinition WorkbookType { get; }

    Type ExcelValueType { get; }

    void OpenWorkbook(BusinessWorkbookOptions options);

    bool IsTypeCompatibleWithExcel(Type requestedType);

    BusinessWorkbookOptions TryGetVariableWorkbook(string name, ModelItem root);

    BusinessWorkbookOptions TryGetVariableWorkbook(ModelItem variable);

    /// <summary>
    /// The variable holds a workbook: its type is the workbook type.
    /// </summary>
    bool IsExcelWorkbook(ModelItem variable);

    string GetWorkbookDisplayNameFromVariable(ModelItem variable);

    string GetUpdatedWorkbookDisplayNameFromCard(string name, ModelItem card);
}
