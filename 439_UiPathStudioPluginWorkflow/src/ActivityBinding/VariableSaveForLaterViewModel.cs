/*
 * Creates a new variable for an activity property and binds the property to it. The constructor
 * decides whether the user may pick the variable's type, and ResetInternal proposes a unique
 * default name. ProcessBindingName then resolves the type and registers it on the workflow root.
 * It adds the variable, with its default value, to the chosen scope. Last, it writes the variable
 * name into the property, through a caller-supplied callback when one is set.
 */
using System;
using System.IO.Abstractions;
using System.Linq;
using System.Activities.Presentation.Model;
using System.Activities.Statements;
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.MVVM.DataAccess;
using UiPath.Studio.App.Desktop.MVVM.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Contracts.Models;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Variables;
using UiPath.Studio.Project.Contracts;
using UiPath.Studio.Shared;
using ExpressionLanguage = UiPath.Project.ExpressionLanguage;

namespace UiPath.Studio.Plugin.Workflow.ActivityBinding
{
    public class VariableSaveForLaterViewModel : BaseVariableSaveForLaterViewModel
    {
        public delegate VariableSaveForLaterViewModel Factory(ModelProperty targetProperty);

        public VariableSaveForLaterViewModel(
            ICommandFactory commandFactory,
            IResourceIconsService resourceIconsService,
            IActivityIconFinder activityIconFinder,
            ISimpleDocumentService simpleDocumentService,
            IFileSystem fileSystem,
            ModelProperty targetProperty)
            : base(commandFactory, resourceIconsService, activityIconFinder, simpleDocumentService, fileSystem, targetProperty)
        {
            // Only when the property belongs to an Assign activity does the user choose the type,
            // starting from the first option; the default-value box is shown in every case.
            if (_targetProperty?.Parent?.ItemType == typeof(Assign))
            {
                ShowValueTypeSelection = true;
                SelectedValueTypeOption = ValueTypeOptions.First();
            }
            ShowDefaultValueExpressionTextBox = true;
        }
        
        /// <summary>
        /// When set, this replaces the default step of writing the name into the target property;
        /// it receives the name and the resolved type.
        /// </summary>
        public Action<string, Type> ApplyExpressionAction { get; set; }

        public Type OverridenTargetType { get; set; }

        public override void ProcessBindingName(string desiredName)
        {
            var storedWrapperType = _targetProperty?.PropertyType?.GenericTypeArguments?.FirstOrDefault();
            // Precedence: an explicit override first, then the selected type when selection is
            // shown, otherwise the property's first generic argument (string for a property typed
            // InArgument<string>), and object as the last resort. If selection is shown but
            // ValueType is null, the result is object, not the property's argument.
            var expressionType = OverridenTargetType ?? (ShowValueTypeSelection ? ValueType : storedWrapperType) ?? typeof(object);
            // The expression type and the types it is built from are registered on the workflow
            // root before the variable that uses them is created.
            _targetProperty.GetRootModelItem().TryRegisterTypesOnRoot(expressionType.GetUsedTypesFullHierarchy());
            
            var advancedDocumentVariablesService = RootActivityContext.Services.GetService<IAdvancedDocumentVariablesService>(); 
            // The type is stored by its assembly-qualified name, and the default value is the text
            // of the Value expression entered in the dialog.
            var variable = new VariableModelWithAgnosticType
            {
                Name = desiredName,
                ExpressionType = expressionType.AssemblyQualifiedName,
                ExpressionText = VariableValue.Properties["Value"].GetExpressionString()
            };
            advancedDocumentVariablesService.AddVariableInScope(variable, Scope.VariablesCollectionContainer);

            var designerInfoService = RootActivityContext.Services.GetService<IDesignerInfoService>(); 

            if (ApplyExpressionAction == null)
            {
                // Without a designer info service, the name is written as a Visual Basic
                // expression.
                _targetProperty.SetValueFromString(desiredName, designerInfoService?.ExpressionLanguage ?? ExpressionLanguage.VisualBasic, expressionType);   
            }
            else
            {
                ApplyExpressionAction.Invoke(desiredName, expressionType);
            }
        }

        protected override void ResetInternal()
        {
            // The default name is built from the property's display name and the activity's
            // display name, with a missing name treated as empty.
            var skeleton = string.Format(LocalizationResources.strings.BindingNameDialog_DefaultFormat, _targetProperty.GetDisplayName() ?? string.Empty, _targetProperty.Parent.GetDisplayName() ?? string.Empty);
            skeleton = skeleton.ToValidIdentifier('_');

            // After invalid identifier characters become underscores, the skeleton is made unique
            // against the existing variable names, ignoring case.
            var result = _knownIdentifiers.ToList().GetUniqueStringIdentifier(k => k, skeleton, StringComparison.OrdinalIgnoreCase);
            Name = result;
        }

    }
}
