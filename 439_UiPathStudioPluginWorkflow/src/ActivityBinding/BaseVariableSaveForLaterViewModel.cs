/*
 * Shared base for dialogs that name a workflow variable: it checks the typed name with a
 * variable-name rule, hands it to the subclass's ProcessBindingName on save, and gives the view
 * the name plus the identifiers already in use. Known identifiers are gathered from the variable
 * collections of each scope the base class exposes, and subclasses may narrow that set.
 */
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Base;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.MVVM.DataAccess;
using UiPath.Studio.App.Desktop.MVVM.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.BusinessVariableDesigner;
using UiPath.Studio.Plugin.Workflow.DataAccess;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Managers;
using UiPath.Studio.Plugin.Workflow.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;
using UiPath.Studio.Plugin.Workflow.Utilities;
using UiPath.Studio.Plugin.Workflow.Business.ValidationRules;
using UiPath.Studio.Plugin.Workflow.Services.WorkspaceService;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.WorkflowAnalysis.Models;
using UiPath.Studio.Project.Contracts;
using ExpressionLanguage = UiPath.Studio.Project.Contracts.ExpressionLanguage;

namespace UiPath.Studio.Plugin.Workflow.ActivityBinding
{
    public abstract class BaseVariableSaveForLaterViewModel : BaseSaveForLaterViewModel
    {
        private readonly VariableNameValidationRule _variableNameValidationRule = new VariableNameValidationRule();

        protected BaseVariableSaveForLaterViewModel(
            ICommandFactory commandFactory,
            IResourceIconsService resourceIconsService, 
            IActivityIconFinder activityIconFinder, 
            ISimpleDocumentService simpleDocumentService, 
            IFileSystem fileSystem, 
            ModelProperty targetProperty)
            : base(commandFactory, resourceIconsService, activityIconFinder, simpleDocumentService, fileSystem, targetProperty)
        {
            // The rule is registered under the Name property, so its result is tied to Name and
            // not to other properties of the dialog.
            AddRule(_variableNameValidationRule, new[] { nameof(Name) });
        }

        protected override void ExecuteSave()
        {
            // Saving goes through the overridable ProcessBindingName with the current Name, so
            // each subclass decides whether a save creates a variable or renames one.
            ProcessBindingName(Name);
        }

        protected override Dictionary<string, object> GetPropertiesValues()
        {
            // Keys are the names of the view-description properties, so the view finds the chosen
            // name and the identifier list under those names; subclasses add further entries to
            // this same dictionary.
            return new Dictionary<string, object>
            {
                [nameof(NamePropertyViewDescription.VariableNameProperty)] = Name,
                [nameof(NamePropertyViewDescription.KnownVariablesProperty)] = _knownIdentifiers
            };
        }

        protected override IEnumerable<string> PopulateKnownIdentifiers()
        {
            // Null scopes, containers or collections add nothing instead of throwing, and unnamed
            // variables are dropped; the sequence is lazy and can hold the same name more than
            // once when several scopes declare it.
            return AllScopes.SelectMany(s => s?.VariablesCollectionContainer?.GetVariableCollection()?? Enumerable.Empty<ModelItem>())
                            .Select(v => v.GetVariableName())
                            .Where(vn => vn != null);
        }
    }
}
