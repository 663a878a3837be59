/*
 * Registers design-time metadata for StartFormActivity, TriggerFormButton and FormActivity in one
 * attribute table. Each type gets a designer class, display name, category and description, and
 * FormActivity's FormFieldsCollection property also gets a dialog editor. Initialize hands the
 * host API to StudioApiHelper, which enables the window toggling used while the form designer is
 * open.
 */
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using UiPath.Form.Activities.Design.Editors;
using UiPath.Form.Activities.Design.Properties;
using UiPath.Form.Utilities;

namespace UiPath.Form.Activities.Design
{
    public class DesignerMetadata : IRegisterMetadata
    {
        public void Initialize(object api)
        {
            // Without this call, or with a null or unrecognised api object, StudioApiHelper leaves
            // the main window alone during form design.
            StudioApiHelper.Init(api);
        }
        public void Register()
        {
            // Joins two resource strings with a dot, so values A and B give the category A.B.
            var categoryAttribute = new CategoryAttribute($"{UiPath_Form_Activities_Design.CategorySystem}.{UiPath_Form_Activities_Design.CategoryForms}");
            var categoryAttribute1 = new CategoryAttribute($"{UiPath_Form_Activities_Design.CategorySystem}.{UiPath_Form_Activities_Design.CategoryDialog}");
            // Pairs ArgumentDictionaryEditor with the DialogPropertyValueEditor base type, so the
            // property grid treats it as a dialog editor.
            var argumentDictionaryEditor = new EditorAttribute(typeof(ArgumentDictionaryEditor), typeof(DialogPropertyValueEditor));
            var builder = new AttributeTableBuilder();
            builder.AddCustomAttributes(typeof(StartFormActivity), new DesignerAttribute(typeof(StartFormActivityDesigner)));
            builder.AddCustomAttributes(typeof(StartFormActivity), new DisplayNameAttribute("Start Form Activity"));
            builder.AddCustomAttributes(typeof(StartFormActivity), categoryAttribute);
            builder.AddCustomAttributes(typeof(StartFormActivity), new DescriptionAttribute("Start Form Activity Description"));
            // TriggerFormButton reuses the StartFormActivity designer and shares the same
            // category.
            builder.AddCustomAttributes(typeof(TriggerFormButton), new DesignerAttribute(typeof(StartFormActivityDesigner)));
            builder.AddCustomAttributes(typeof(TriggerFormButton), new DisplayNameAttribute("Trigger Form Button"));
            builder.AddCustomAttributes(typeof(TriggerFormButton), categoryAttribute);
            builder.AddCustomAttributes(typeof(TriggerFormButton), new DescriptionAttribute("Trigger Form Button Description"));
            builder.AddCustomAttributes(typeof(FormActivity), new DesignerAttribute(typeof(FormActivityDesigner)));
            builder.AddCustomAttributes(typeof(FormActivity), new DisplayNameAttribute(UiPath_Form_Activities_Design.FormActivityDisplayName));
            builder.AddCustomAttributes(typeof(FormActivity), categoryAttribute);
            // The overload with a property name attaches the editor only to FormFieldsCollection,
            // not to the whole activity type.
            builder.AddCustomAttributes(typeof(FormActivity), "FormFieldsCollection", argumentDictionaryEditor);
            builder.AddCustomAttributes(typeof(FormActivity), new DescriptionAttribute(UiPath_Form_Activities_Design.FormActivityDescription));
            // None of the attributes above take effect until the built table is added to the
            // MetadataStore.
            MetadataStore.AddAttributeTable(builder.CreateTable());
        }
    }
}
