/*
 * Renames an existing workflow variable in place. ResetInternal has to run before a save, because
 * it records the current name, and ProcessBindingName later uses that name both to spot an
 * unchanged name and to find the variable to edit. The variable is looked up among the root's
 * saved variables. That root is reached through the target property when one is given, and
 * otherwise through the variable model item itself. The original name is also passed to the view
 * along with the base values.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Studio.App.Desktop.MVVM.Commands;
using UiPath.Studio.App.Desktop.MVVM.Services;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.BusinessVariableDesigner;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Managers;
using UiPath.Studio.Plugin.Workflow.Models;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;

namespace UiPath.Studio.Plugin.Workflow.ActivityBinding
{
    public class VariableRenameSaveForLaterViewModel : BaseVariableSaveForLaterViewModel
    {
        /// <summary>
        /// Fallback source for the variable and its root when no target property is given; it may
        /// be null.
        /// </summary>
        private readonly ModelItem _variableModelItem;
        /// <summary>
        /// Name recorded at the last reset; it is the lookup key when the rename is saved.
        /// </summary>
        private string _originalName;

        /// <summary>
        /// Both parameters default to null, so a factory caller can pass a target property, a
        /// variable item, or both.
        /// </summary>
        public delegate VariableRenameSaveForLaterViewModel Factory(
            ModelProperty targetProperty = null,
            ModelItem variableModelItem = null);

        public VariableRenameSaveForLaterViewModel(
            ICommandFactory commandFactory,
            IResourceIconsService resourceIconsService, 
            IActivityIconFinder activityIconFinder, 
            ISimpleDocumentService simpleDocumentService, 
            IFileSystem fileSystem, 
            ModelProperty targetProperty = null,
            ModelItem variableModelItem = null)
            : base(commandFactory, resourceIconsService, activityIconFinder, simpleDocumentService, fileSystem, targetProperty)
        {
            _variableModelItem = variableModelItem;
        }

        /// <summary>
        /// Variant for renaming from the variable itself, with no property involved, so the base
        /// gets a null target.
        /// </summary>
        public VariableRenameSaveForLaterViewModel(
            ICommandFactory commandFactory,
            IResourceIconsService resourceIconsService,
            IActivityIconFinder activityIconFinder,
            ISimpleDocumentService simpleDocumentService,
            IFileSystem fileSystem,
            ModelItem variableModelItem)
            : base(commandFactory, resourceIconsService, activityIconFinder, simpleDocumentService, fileSystem, null)
        {
            _variableModelItem = variableModelItem;
        }

        /// <summary>
        /// A rename involves no value type.
        /// </summary>
        public override Type ValueType => null;
        
        public override void ProcessBindingName(string desiredName)
        {
            // Saving without changing the name does nothing.
            if (desiredName == _originalName)
            {
                return;
            }

            // Only the first root variable whose name equals the original is edited, so among
            // duplicates only the earliest is renamed; if none matches, the save is silently
            // ignored.
            var variableModelItem = (_targetProperty?.GetRootVariableSavedValues() ?? _variableModelItem.GetRootVariableSavedValues())
                .FirstOrDefault(mi => mi.GetVariableName() == _originalName);
            if (variableModelItem == null)
            {
                return;
            }
            
            // The name change is made inside an editing scope and committed by Complete as one
            // change on the model item.
            using (var editingScope = variableModelItem.BeginEdit())
            {
                variableModelItem.Properties["Name"]?.SetValue(desiredName);
                editingScope.Complete();
            }
        }

        protected override void ResetInternal()
        {
            // Example: a target property holding an argument whose text expression is "total"
            // gives an original name of "total"; with no text expression there, the variable
            // item's own name is used.
            _originalName = ((_targetProperty?.ComputedValue as Argument)?.Expression as ITextExpression)?.ExpressionText ?? _variableModelItem?.GetVariableName();
            Name = _originalName;
        }

        protected override IEnumerable<string> PopulateKnownIdentifiers()
        {
            if (_targetProperty != default(ModelProperty))
            {
                return base.PopulateKnownIdentifiers();
            }
            // Without a target property, only the root's saved variables count as known names; a
            // null item or list yields an empty set.
            return _variableModelItem?.GetRootVariableSavedValues()?.Select(v => v.GetVariableName())?.Where(n => n != null) ?? Enumerable.Empty<string>();
        }

        protected override Dictionary<string, object> GetPropertiesValues()
        {
            var propertiesValues = base.GetPropertiesValues();
            propertiesValues.Add(nameof(NamePropertyViewDescription.OriginalNameProperty), _originalName);
            return propertiesValues;
        }
    }
}
