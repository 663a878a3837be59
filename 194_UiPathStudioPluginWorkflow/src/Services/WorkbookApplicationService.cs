/*
 * Connects workflow design-time code to the Excel workbook provider found among the expression
 * service's providers. Workbook type descriptors are built lazily and cached; the provider itself
 * is looked up again on each call, and only its Excel value type is cached once found. Workbook
 * options are recovered from a workbook variable's default expression, either by name within a
 * root's Variables collection or from a variable model item directly. Display names come from
 * those options or from a workbook card's AutoSave flag.
 */
using System;
using System.Linq;
using System.Activities.Presentation.Model;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.Project;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business;
using System.Activities;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using UiPath.Studio.Plugin.Workflow.Extensions;
using System.Diagnostics;
using UiPath.Shared;
using UiPath.Activities.Contracts.Services;
using System.IO.Abstractions;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class WorkbookApplicationService : IWorkbookApplicationService
    {
        private readonly IExpressionService _expressionService;
        private readonly IExpressionTokenizer _expressionTokenizer;
        private Type _excelValueType;
        private TokenizableTypeInfo _workbookTypeInfo;
        private WorkflowTypeDefinition _workbookType;
        private WorkflowTypeDefinition _workbookCardType;

        /// <summary>
        /// These three descriptors are created on first access and reused afterwards.
        /// </summary>
        public TokenizableTypeInfo WorkbookTypeInfo => _workbookTypeInfo ?? (_workbookTypeInfo = BusinessProjectConstants.WorkbookTypeInfoDefinition);

        public WorkflowTypeDefinition WorkbookType => _workbookType ?? (_workbookType = new WorkflowTypeDefinition(BusinessProjectConstants.WorkbookType));

        public WorkflowTypeDefinition WorkbookCardType => _workbookCardType ?? (_workbookCardType = new WorkflowTypeDefinition(BusinessProjectConstants.WorkbookCardType));

        /// <summary>
        /// Cached only once a provider supplies a non-null type; while no provider is registered,
        /// each access repeats the lookup and logs a warning.
        /// </summary>
        public Type ExcelValueType => _excelValueType ?? (_excelValueType = GetWorkbookService()?.ExcelValueType);

        public WorkbookApplicationService(
            IExpressionService expressionService,
            IExpressionTokenizer expressionTokenizer)
        {
            _expressionService = expressionService ?? throw new ArgumentNullException(nameof(expressionService));
            _expressionTokenizer = expressionTokenizer;
        }

        public void OpenWorkbook(BusinessWorkbookOptions options)
        {
            var workbookService = GetWorkbookService();

            // Unlike the query methods, opening requires the provider and throws when it is
            // absent.
            if (workbookService is null)
                throw new Exception(ExceptionMessages.WorkbookApplicationService_ServiceNotRegistered);

            try
            {
                workbookService.OpenWorkbook(options.FilePath, options.EditPassword, options.AccessPassword);
            }
            catch (Exception ex)
            {
                ex.Trace();
                // The original exception is traced, then replaced by a plain Exception that
                // carries only its message.
                throw new Exception(ex.Message);
            }
        }

        public bool IsTypeCompatibleWithExcel(Type requestedType)
        {
            var workbookService = GetWorkbookService();
            // Without a provider every type counts as incompatible.
            return workbookService?.IsTypeCompatible(requestedType) ?? false;
        }

        /// <summary>
        /// Returns null when the root has no Variables collection, no variable of the workbook type
        /// has that name, or its value is not a Variable; no ActivityBuilder is passed on.
        /// </summary>
        public BusinessWorkbookOptions TryGetVariableWorkbook(string name, ModelItem root)
        {
            if (root?.Properties["Variables"]?.Value is ModelItemCollection variables)
            {
                var workbookType = Type.GetType(WorkbookTypeInfo.TypeName);
                var variable = variables
                    .Where(v => v.ItemType.GetUnderlyingTypeFromGenericTypeOrDefault() == workbookType)
                    .FirstOrDefault(v => v.GetVariableName() == name);

                if (variable?.GetCurrentValue() is Variable currentVariable)
                {
                    return WorkspaceHelper.GetWorkbookOptions(currentVariable.GetDefaultExpression(), variable.GetVariableName(), _expressionTokenizer, WorkbookTypeInfo, null);
                }
            }

            return null;
        }

        /// <summary>
        /// Unlike the overload above, this one needs a default expression and a root whose value is
        /// an ActivityBuilder, which is passed on to build the options; otherwise it returns null.
        /// </summary>
        public BusinessWorkbookOptions TryGetVariableWorkbook(ModelItem variable)
        {
            var workbookType = Type.GetType(WorkbookType.TypeAsText);

            if (variable.ItemType.GetUnderlyingTypeFromGenericTypeOrDefault() == workbookType)
            {
                var defaultExpression = (variable.GetCurrentValue() as Variable).GetDefaultExpression();

                if (defaultExpression != null)
                {
                    var builder = variable.Root.GetCurrentValue() as ActivityBuilder;

                    if (builder != null)
                    {
                        return WorkspaceHelper.GetWorkbookOptions(defaultExpression, variable.GetVariableName(), _expressionTokenizer, WorkbookTypeInfo, builder);
                    }
                }
            }

            return null;
        }

        public bool IsExcelWorkbook(ModelItem variable)
        {
            var workbookType = Type.GetType(WorkbookType.TypeAsText);
            // When the type name cannot be resolved, false is returned instead of comparing
            // against a null type.
            return workbookType != null && variable?.ItemType.GetUnderlyingTypeFromGenericTypeOrDefault() == workbookType;
        }

        public string GetWorkbookDisplayNameFromVariable(ModelItem variable)
        {
            // Null when the variable is not a workbook with a default expression under an
            // ActivityBuilder root.
            var options = TryGetVariableWorkbook(variable);

            if (options != null)
            {
                return WorkspaceHelper.GetUpdatedWorkbookDisplayName(options.NameForLater, options.AutoSave);
            }

            return null;
        }

        public string GetUpdatedWorkbookDisplayNameFromCard(string name, ModelItem card)
        {
            var workbookType = Type.GetType(WorkbookCardType.TypeAsText);

            // Needs a non-blank name and an exact item type match; any other card gets the name
            // back unchanged.
            if (!string.IsNullOrWhiteSpace(name) && card.ItemType == workbookType)
            {
                var autoSave = false;

                try
                {
                    // A missing AutoSave property or a non-bool value makes the cast throw; the
                    // exception is traced and autoSave stays false.
                    autoSave = (bool)card.Properties.Find("AutoSave")?.Value?.GetCurrentValue();
                }
                catch (Exception ex)
                {
                    ex.Trace();
                }

                return WorkspaceHelper.GetUpdatedWorkbookDisplayName(name, autoSave);
            }

            return name;
        }

        private WorkbookService GetWorkbookService()
        {
            // The first WorkbookService among the expression service's providers is used; the
            // result is null, with a warning trace, when none is registered.
            var workbookService = _expressionService.GetProviders<WorkbookService>().FirstOrDefault();

            if (workbookService is null)
                Trace.TraceWarning("WorkbookApplicationService - Workbook Service not registered. Please check the UiPath.Excel package version");

            return workbookService;
        }
    }
}
