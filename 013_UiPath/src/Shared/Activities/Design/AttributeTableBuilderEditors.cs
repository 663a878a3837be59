using System;
using System.Activities;
using System.Activities.Presentation.Metadata;
using System.Activities.Presentation.PropertyEditing;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using UiPath.Shared.Activities.Design.Editors;

namespace UiPath.Shared.Activities.Design
{
    /// <summary>
    /// The property editors that every activity of the package gets unless it says otherwise: an input argument
    /// of an enum type (or a nullable one) is edited with the enum editor, which offers the enum's values and
    /// the expression editor.
    /// </summary>
    internal static class AttributeTableBuilderEditors
    {
        private static readonly EditorAttribute s_enumEditor = new EditorAttribute(typeof(EnumPropertyEditor), typeof(DialogPropertyValueEditor));

        public static void AddDefaultEditors(AttributeTableBuilder builder, Type activityType)
        {
            foreach (var property in activityType.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                         .Where(p => IsEnumArgument(p.PropertyType)))
            {
                builder.AddCustomAttributes(activityType, property.Name, s_enumEditor);
            }
        }

        private static bool IsEnumArgument(Type propertyType)
        {
            if (!propertyType.IsGenericType || propertyType.GetGenericTypeDefinition() != typeof(InArgument<>))
                return false;
            var valueType = propertyType.GetGenericArguments()[0];
            return (Nullable.GetUnderlyingType(valueType) ?? valueType).IsEnum;
        }
    }
}
