using System;
using System.ComponentModel;
using System.Linq;

namespace UiPath.Shared.Activities.Business
{
    internal static class TypeCompatibilityRules
    {
        /// <summary>
        /// Whether <paramref name="targetType"/> has a TypeConverter that can convert to any of the specified <paramref name="proposedTypes"/>
        /// </summary>
        public static bool HasTypeConverterForAny(this Type targetType, params Type[] proposedTypes)
        {
            var targetTypeConverter = GetTypeConverter(targetType);

            // An empty proposedTypes list gives false.
            return targetTypeConverter != null && proposedTypes.Any(pt => targetTypeConverter.CanConvertTo(pt));
        }

        public static bool HasTypeConverterFor<T>(this Type type)
        {
            var typeConverter = GetTypeConverter(type);

            return typeConverter != null && typeConverter.CanConvertTo(typeof(T));
        }

        /// <summary>
        /// Creates the converter named by the <see cref="TypeConverterAttribute"/> of <paramref name="sourceType"/>, or null if there is none
        /// </summary>
        private static TypeConverter GetTypeConverter( this Type sourceType )
        {
            // inherit: false, so a converter declared only on a base type is not found.
            // ConverterTypeName must resolve through Type.GetType. A new converter is created on
            // every call.
            var typeConverterAttribute = sourceType.GetCustomAttributes(inherit: false).FirstOrDefault(ca => ca is TypeConverterAttribute) as TypeConverterAttribute;

            return typeConverterAttribute == null ? null : Activator.CreateInstance(Type.GetType(typeConverterAttribute.ConverterTypeName)) as TypeConverter;
        }
    }
}
