/*
 * Supplies a property-grid editor for a selector argument, and an AppDomain flag picks which
 * dialog it opens. ShowDialog first resolves the activity that owns the property and stores it in
 * a field, which the fallback expression editor later reads. With the flag set, a
 * view-model-backed editor replaces the value when the user saves. Otherwise a literal selector
 * string opens the older dialog, while an empty or non-literal value, or any exception in the try
 * block, falls back to the expression editor.
 */
using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;

using ModelPropertyCore = System.Activities.Presentation.Model.ModelProperty;
using UiPath.Core;
using UiPath.Core.Activities;
using UiPath.SelectorEditor;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    internal class SelectorEditor : DialogPropertyValueEditor
    {
        /// <summary>
        /// Set by ShowDialog before OpenSelectorExpressionEditor can run, since that method opens
        /// its editing scope on this item.
        /// </summary>
        private ModelItem _currentActivityModelItem;
        public SelectorEditor()
        {
            this.InlineEditorTemplate = EditorResources.GetResources()["SelectorTool"] as DataTemplate;
        }

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            _currentActivityModelItem = new ModelPropertyEntryToOwnerActivityConverter().Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;
            // When no owning activity can be found, nothing is shown and the property stays
            // unchanged.
            if (_currentActivityModelItem == null)
                return;
            try
            {
                InArgument<string> selectorArg = null;
                if (propertyValue.Value != null)
                {
                    // A value that is not an InArgument<string> leaves selectorArg null, so the
                    // old path treats it like an empty selector.
                    selectorArg = propertyValue.Value as InArgument<string>;
                }
                // The unboxing cast throws when the data slot is unset or not a bool, which routes
                // control to the expression editor through the catch.
                bool selectorEditorNew = (bool)AppDomain.CurrentDomain.GetData("UseSelectorEditor");

                if (selectorEditorNew)
                {
                    SelectorEditorViewModel viewModel = new SelectorEditorViewModel(_currentActivityModelItem, selectorArg);
                    global::UiPath.SelectorEditor.SelectorEditor editor = new global::UiPath.SelectorEditor.SelectorEditor(viewModel, Application.Current.MainWindow);
                    editor.ShowDialog();
                    if (viewModel.SaveChanges)
                    {
                        // A null SelectorArgument produces an argument with a null expression.
                        propertyValue.Value = new InArgument<string>(viewModel.SelectorArgument?.Expression);
                    }
                }
                else
                {
                    // Only a Literal<string> yields text here, so any other expression gives null
                    // and goes to the expression editor.
                    string selectorValue = (selectorArg?.Expression as System.Activities.Expressions.Literal<string>)?.Value;
                    if (string.IsNullOrWhiteSpace(selectorValue))
                    {
                        OpenSelectorExpressionEditor();
                        return;
                    }
                    SelectorEditorDialog selectorDialog = new SelectorEditorDialog(selectorValue, _currentActivityModelItem.GetEditingContext());
                    bool? result = selectorDialog.ShowOkCancel();
                    // Cancel, a closed dialog or a blank selector leaves the property unchanged.
                    if (result != null && result.Value && !string.IsNullOrWhiteSpace(selectorDialog.Selector))
                    {
                        UpdateSelectorProperty(propertyValue, selectorDialog.SelectorOnSingleLine);
                    }
                }
            }
            catch
            {
                OpenSelectorExpressionEditor();
            }
        }

        private void OpenSelectorExpressionEditor()
        {
            try
            {
                // The scope groups every change the expression editor makes to the activity, so
                // Cancel reverts all of them together.
                using (ModelEditingScope editingScope = _currentActivityModelItem.BeginEdit())
                {
                    var selectorExpressionEditor = new SelectorExpressionEditor(_currentActivityModelItem);
                    bool? dialog_result = selectorExpressionEditor.ShowOkCancel();
                    if (dialog_result != null && dialog_result.Value)
                    {
                        editingScope.Complete();
                    }
                    else
                    {
                        editingScope.Revert();
                    }
                }
            }
            catch
            {

            }
        }

        private void UpdateSelectorProperty(PropertyValue propertyValue, string currentActivitySelector)
        {
            propertyValue.Value = new InArgument<string>(currentActivitySelector);
        }
    }
}
