/*
 * Property-grid editor that opens a dialog for editing an activity's argument dictionary or
 * collection. ShowDialog finds the activity that owns the edited property and runs the dialog
 * inside one model editing scope. It then commits or reverts everything the dialog changed
 * depending on the dialog's result, so a cancel leaves the model as it was.
 */
using System;
using System.Activities;
using System.Activities.Presentation.PropertyEditing;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Expressions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Activities.Presentation.Services;
using System.Windows;

namespace UiPath.Core.Activities.Design
{
    internal class ArgumentDictionaryEditor : DialogPropertyValueEditor
    {
        #region Constructor

        public ArgumentDictionaryEditor()
        {
            this.InlineEditorTemplate = EditorResources.GetResources()["ArgumentDictionaryEditor"] as System.Windows.DataTemplate;
        }

        #endregion

        #region Methods

        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            string propertyName = propertyValue.ParentProperty.PropertyName;
            ModelItem ownerActivity = new ModelPropertyEntryToOwnerActivityConverter().Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;
            EditingContext context = ownerActivity.GetEditingContext();
            DynamicArgumentDesignerOptions options = new DynamicArgumentDesignerOptions { Title = propertyName };
            // The cast applies to Dictionary only; when the property has no dictionary view, its
            // Collection view is used instead.
            ModelItem dynamicArgument = (ModelItem)ownerActivity.Properties[propertyName].Dictionary ?? ownerActivity.Properties[propertyName].Collection;
            // The scope groups every change made in the dialog: Complete commits them as one edit,
            // and Revert undoes them when the dialog returns false.
            using (ModelEditingScope change = dynamicArgument.BeginEdit(propertyName + "Editing"))
            {
                if (DynamicArgumentDialog.ShowDialog(ownerActivity, dynamicArgument, context, ownerActivity.View, options))
                {
                    change.Complete();
                }
                else
                {
                    change.Revert();
                }
            }
        }
        #endregion
    }
}
