using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Search;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>
    /// Edits of the open workflows, addressed by workflow id (the designer's id) or by file path: arguments and
    /// variables of the workflow's root, and the designer's own commands; the model is changed on the designer's
    /// thread. The shell reaches it across domains.
    /// </summary>
    public class WorkflowManagementService : MarshalByRefServiceBase, IWorkflowManagementService
    {
        private const string ArgumentsPropertyName = "Properties";
        private const string DefaultPropertyName = "Default";

        private readonly IDesignerRepository _designerRepository;
        private readonly IDispatcherService _dispatcherService;

        public WorkflowManagementService(IDesignerRepository designerRepository, IDispatcherService dispatcherService)
        {
            _designerRepository = designerRepository;
            _dispatcherService = dispatcherService;
        }

        /// <summary>Adds a variable to the root of the workflow open from the file; its type is named (full or assembly-qualified).</summary>
        public void AddVariableByFileName(string filePath, string variableName, string variableType, string defaultValueExpression = null)
        {
            var designer = _designerRepository.GetDesignerByFilePath(filePath) ?? throw new ArgumentException($"No open workflow: {filePath}", nameof(filePath));
            var type = FindType(variableType) ?? throw new ArgumentException($"Unknown type: {variableType}", nameof(variableType));
            _dispatcherService.Invoke(() => AddOrUpdateVariable(designer.GetRootModelItem(), variableName, type, defaultValueExpression));
        }

        /// <summary>Adds each variable to the workflow's root, or gives an existing one of that name the new default.</summary>
        public void AddOrUpdateVariables(string workflowId, IEnumerable<VariableModel> variables)
        {
            var root = GetDesigner(workflowId).GetRootModelItem();
            _dispatcherService.Invoke(() =>
            {
                foreach (var variable in variables ?? Enumerable.Empty<VariableModel>())
                {
                    AddOrUpdateVariable(root, variable.Name, variable.ExpressionType ?? typeof(object), variable.ExpressionText);
                }
            });
        }

        /// <summary>
        /// Adds an argument to the workflow; an in-argument holds the value as a literal default. A name that the
        /// workflow already has is refused (ArgumentException).
        /// </summary>
        public void AddLiteralArgument<T>(string workflowId, string name, ArgumentDirection argumentDirection, T defaultValueExpression = default)
        {
            var arguments = GetDesigner(workflowId).GetRootModelItem()?.Properties.Find(ArgumentsPropertyName)?.Collection
                ?? throw new ArgumentException($"The workflow {workflowId} takes no arguments.", nameof(workflowId));
            if (arguments.Any(item => (item.GetCurrentValue() as DynamicActivityProperty)?.Name == name))
            {
                throw new ArgumentException($"The workflow already has an argument {name}.", nameof(name));
            }

            var property = new DynamicActivityProperty
            {
                Name = name,
                Type = argumentDirection == ArgumentDirection.In ? typeof(InArgument<T>)
                    : argumentDirection == ArgumentDirection.Out ? typeof(OutArgument<T>)
                    : typeof(InOutArgument<T>),
                Value = argumentDirection == ArgumentDirection.In && defaultValueExpression != null ? new InArgument<T>(defaultValueExpression) : null,
            };
            _dispatcherService.Invoke(() => arguments.Add(property));
        }

        /// <summary>The workflow's arguments: those of its open designer, else those of the file.</summary>
        public List<WorkflowArgumentInfo> GetWorkflowArguments(string filePath)
        {
            var arguments = _designerRepository.GetDesignerByFilePath(filePath)?.GetRootModelItem()?.Properties.Find(ArgumentsPropertyName)?.Collection;
            return arguments != null
                ? arguments.EnumerateArguments().ToList()
                : WorkflowContentExtractor.GetWorkflowArguments(filePath).ToList();
        }

        public bool HasArgumentWithDirection(string filePath, ArgumentDirection direction)
            => GetWorkflowArguments(filePath).HasArgumentWithDirection(direction);

        /// <summary>The designer's own insertion of an activity (as the toolbox does it).</summary>
        public void InsertActivity(string workflowId, string activityClassName, ActivitySearchContext searchContext)
        {
            _ = GetDesigner(workflowId).InsertActivity(activityClassName, searchContext);
        }

        /// <summary>The designer's own command that removes the variables nothing uses.</summary>
        public void RemoveUnusedVariables(string workflowId)
        {
            var view = GetDesigner(workflowId).GetService<DesignerView>();
            _dispatcherService.Invoke(() =>
            {
                if (DesignerCommands.RemoveUnusedVariablesCommand.CanExecute(null, view))
                {
                    DesignerCommands.RemoveUnusedVariablesCommand.Execute(null, view);
                }
            });
        }

        // Nothing in the sources calls the members below, nor says what they produce.
        public void ExportToExcel(string fileName, string workflowId) => throw new NotSupportedException();

        public AppDomainAwaitable<bool> ImportNamespacesFromPackage(string workflowId, string packageId) => throw new NotSupportedException();

        public AppDomainAwaitable<bool> ImportNamespacesFromWebService(string workflowId, string webServiceId) => throw new NotSupportedException();

        public void UpdateWorkflowInformationById(string workflowId) => throw new NotSupportedException();

        public void UpdateWorkflowInformationByFileName(string fileName) => throw new NotSupportedException();

        private IWorkflowDesigner GetDesigner(string workflowId)
            => _designerRepository.TryGetDesigner(workflowId) ?? throw new ArgumentException($"No open workflow: {workflowId}", nameof(workflowId));

        private static void AddOrUpdateVariable(ModelItem root, string name, Type type, string defaultValueExpression)
        {
            var variables = root.GetVariableCollection() ?? throw new InvalidOperationException("The workflow's root holds no variables.");
            var variable = variables.FirstOrDefault(item => (item.GetCurrentValue() as Variable)?.Name == name)
                ?? variables.Add(Variable.Create(name, type, VariableModifiers.None));
            variable.Properties[DefaultPropertyName].SetValueFromString(defaultValueExpression, type);
        }

        private static Type FindType(string typeName)
            => Type.GetType(typeName)
               ?? AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(typeName)).FirstOrDefault(type => type != null);
    }
}
