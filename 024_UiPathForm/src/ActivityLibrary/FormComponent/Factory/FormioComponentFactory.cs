/*
 * Maps a .NET Type to the form.io component object that can emit its JSON schema. GetComponent
 * first honours select-box options. It then sends strings, DateTime and primitives to a name-based
 * switch, and everything else to a complex-type chooser for storage uploads, generic lists,
 * arrays, DataTable, classes and enums. Types are matched by Type.Name, so the namespace is not
 * compared and generic arguments are ignored. Null is a normal result for unmapped types, and
 * callers such as CollectionTypeBase and DataTableType skip those members.
 */
using UiPath.Form.ActivityLibrary.Interface;
using System;
using UiPath.Form.ActivityLibrary.FormComponent.Formio;
using UiPath.Form.ActivityLibrary.FormComponent.Formio.ComplexType;
using UiPath.Form.ActivityLibrary.FormComponent.ComponentOptions;

namespace UiPath.Form.ActivityLibrary.FormComponent.Factory
{
    internal static class FormioComponentFactory
    {
        public static IFormComponent GetComponent(Type type, FormComponentOptions formComponentOptions = null)
        {
            // The options check wins over the type, so even an int property becomes select boxes
            // when FormSelectboxComponentOptions is passed; null options fall through.
            if (formComponentOptions is FormSelectboxComponentOptions)
            {
                return new Host.Library.FormComponent.Formio.SelectBoxesComponent();
            }
            // Only the simple name is compared, so any type named String or DateTime takes the
            // primitive path.
            if (type.IsPrimitive || type.Name.Equals(typeof(string).Name) || type.Name.Equals(typeof(DateTime).Name))
            {
                return GetPrimitiveComponent(type);
            }
            else
            {
                return GetComplexTypeComponent(type);
            }
        }

        private static IFormComponent GetPrimitiveComponent(Type type)
        {
            switch (type.Name)
            {
                case nameof(String):
                    return new Host.Library.FormComponent.Formio.TextComponent();
                case nameof(Int64):
                case nameof(Int32):
                case nameof(Single):
                case nameof(Double):
                    return new Host.Library.FormComponent.Formio.NumberComponent();
                case nameof(Boolean):
                    return new Host.Library.FormComponent.Formio.CheckboxComponent();
                case nameof(DateTime):
                    return new Host.Library.FormComponent.Formio.DatetimeComponent();
                // Primitives without a case, such as Byte or Char, give null.
                default:
                    return null;
            }
        }

        private static IFormComponent GetComplexTypeComponent(Type type)
        {
            IFormComponent component = null;

            if (type.FullName == "UiPath.Persistence.Activities.Tasks.StorageUploads")
            {

                return new Formio.File();

            }
            // For generic types Name is the open name such as List`1, so List<int> and
            // List<string> both match, while Nullable<int> or Dictionary<,> leave component null.
            if (type.IsGenericType)
            {
                //Generic type handling
                if (type.Name == typeof(System.Collections.Generic.List<object>).Name || type.Name == typeof(System.Collections.Generic.IList<object>).Name || type.Name == typeof(System.Collections.Generic.IEnumerable<object>).Name || type.Name == typeof(System.Collections.Generic.ICollection<object>).Name)
                {
                    return new Host.Library.FormComponent.Formio.ComplexType.ListType();
                }
            }
            else if (type.IsArray)
            {
                component = new Host.Library.FormComponent.Formio.ComplexType.ArrayType();
            }
            else if (type.Name == typeof(System.Data.DataTable).Name) //special handling for DataTable
            {
                component = new Formio.ComplexType.DataTableType();
            }
            else if (type.IsClass)//complex Type components with Objects
            {
                component = new Host.Library.FormComponent.Formio.ComplexType.EntityType();
            }
            else if (type.IsEnum)
            {
                component = new DropDownComponent();
            }

            return component;
        }
    }
}
