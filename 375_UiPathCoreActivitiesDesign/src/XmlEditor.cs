using System;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.PropertyEditing;
using System.Windows;

//to avoid ambiguous references between System.ServiceModel.dll and PresentationFramework.dll
using ModelPropertyCore = System.Activities.Presentation.Model.ModelProperty;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Xml Editor
    /// </summary>
    public class XmlEditor : DialogPropertyValueEditor
    {
        #region constructors

        /// <summary>
        /// Xml Editor Constructor
        /// </summary>
        public XmlEditor()
        {
            this.InlineEditorTemplate = EditorResources.GetResources()["XmlEditorTemplate"] as DataTemplate;
        }

        #endregion

        /// <summary>
        /// show dialog for editing xml
        /// </summary>
        /// <param name="propertyValue"></param>
        /// <param name="commandSource"></param>
        public override void ShowDialog(PropertyValue propertyValue, IInputElement commandSource)
        {
            // Stays empty when the property has no value, so the dialog opens with no text.
            string propertyValueXml = string.Empty;
            try
            {
                // A null owner makes BeginEdit throw, and the catch then reports the error to
                // the user.
                ModelItem currentActivityModelItem = new ModelPropertyEntryToOwnerActivityConverter().Convert(propertyValue.ParentProperty, typeof(ModelItem), false, null) as ModelItem;
                //Create edit scope using the property value
                using (ModelEditingScope editingScope = currentActivityModelItem.BeginEdit())
                {
                    if (propertyValue != null && propertyValue.Value != null)
                    {
                        // Assumes a literal string argument; any other expression throws and the
                        // error is shown instead of the dialog.
                        propertyValueXml = (((propertyValue.Value as InArgument<string>).Expression) as Literal<String>).Value;
                    }
                    //Show modal dialog for code text
                    XMLEditorDialog editorDialog = new XMLEditorDialog(currentActivityModelItem, propertyValueXml);
                    if (editorDialog.ShowOkCancel())
                    {
                        //Commit all changes to the property value
                        editingScope.Complete();
                        // Set after the scope has completed, so this assignment is not part of the
                        // scope that Revert would undo.
                        propertyValue.Value = new InArgument<string>(editorDialog.XmlText);
                    }
                    //Close editing scope
                    else
                    {
                        // Cancel discards every change made during the dialog and leaves the
                        // property value untouched.
                        editingScope.Revert();
                    }
                }
            }
            catch (Exception ex)
            {
                NativeMessageBox.ShowError(ex.Message);
            }
        }
    }
}
