/*
 * Property editor using PasswordEditorTemplate from the shared resources as its inline template;
 * the cast throws if that entry exists but is not a DataTemplate.
 */
using System.Activities.Presentation.PropertyEditing;
using System.Windows;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Converters;
using UiPath.Core.Activities;

namespace UiPath.Core.Activities.Design
{
    public class PasswordEditor : DialogPropertyValueEditor
    {
        public PasswordEditor()
        {
            this.InlineEditorTemplate = (System.Windows.DataTemplate)EditorResources.GetResources()["PasswordEditorTemplate"];
        }
    }
}
