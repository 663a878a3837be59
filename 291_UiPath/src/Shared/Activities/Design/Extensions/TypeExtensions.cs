/*
 * Reflection helpers for designer code: readable names for generic types, lenient parsing and
 * naming of enum values, shortened assembly-qualified names, and lookup of a type's declared
 * converter. The enum helpers catch every exception, write it as a trace warning and report
 * failure through their boolean result.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Text;
using System.ComponentModel;

namespace UiPath.Shared.Activities.Design.Extensions
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// Builds a C#-like name recursively. For example, Dictionary&lt;string,
        /// List&lt;int&gt;&gt; has the Name Dictionary`2, which is cut at the backtick and becomes
        /// Dictionary&lt;String,List&lt;Int32&gt;&gt;, because arguments use the CLR short names.
        /// </summary>
        public static string GenericFriendlyName(this Type type)
        {
            string typeName = type.Name;

            if (!type.IsGenericType)
                return typeName;

            int backtick = typeName.IndexOf('`');
            if (backtick > 0)
                typeName = typeName.Remove(backtick);

            var sb = new StringBuilder(typeName).Append("<");

            var arguments = type.GetGenericArguments();
            for (int i = 0; i < arguments.Length; i++)
            {
                var argumentName = GenericFriendlyName(arguments[i]);
                if (i > 0)
                    sb.Append(",");
                sb.Append(argumentName);
            }
            sb.Append(">");

            return sb.ToString();
        }

        public static bool TryParseEnum(this Type type, string text, out object value)
        {
            value = null;

            try
            {
                // For a type named Color, both Color.Red and Red are accepted, case ignored. With
                // the prefix, only the second dot-separated segment is parsed. A null text throws
                // inside the try and yields false.
                if (text.StartsWith(type.Name + ".", StringComparison.CurrentCultureIgnoreCase))
                {
                    var enumValue = text.Split('.')[1];

                    value = Enum.Parse(type, enumValue, true);
                }
                else
                {
                    value = Enum.Parse(type, text, true);
                }

                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ex.ToString());
                return false;
            }
        }

        public static bool TryGetEnumName(this Type type, Object item, out string name)
        {
            name = null;

            try
            {
                // Enum.GetName returns null without throwing for a value that has no named member,
                // so a true result can come with a null name.
                name = Enum.GetName(type, item);
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceWarning(ex.ToString());
                return false;
            }
        }

        public static string GetAssemblyAndType(this Type type)
        {
            if (type == null)
                return null;

            var typeName = type.AssemblyQualifiedName;
            if (!string.IsNullOrEmpty(typeName))
            {
                // Searching for a comma after the FullName keeps only the type and assembly names,
                // e.g. System.String, mscorlib, Version=..., Culture=... becomes System.String,
                // mscorlib.
                var noCommaVersionOrCulture = typeName.IndexOf(',', type.FullName.Length + 1);
                return typeName.Substring(0, noCommaVersionOrCulture);
            }
            return null;
        }

        public static TypeConverter GetTypeConverter(this Type sourceType)
        {
            // Only attributes declared on the type itself count, not inherited ones. The converter
            // is resolved from its type name with Type.GetType.
            var custom = sourceType.GetCustomAttributes(false).FirstOrDefault(ca => ca is TypeConverterAttribute) as TypeConverterAttribute;
            if (custom != null)
            {
                return Activator.CreateInstance(Type.GetType(custom.ConverterTypeName)) as TypeConverter;
            }

            return null;
        }
        public static string GetFullNameWithoutGenericParameter(this Type t)
        {
            string name = t.FullName;
            if (name == null)
                return null;

            // FullName is null for generic type parameters. Otherwise List<int> yields
            // System.Collections.Generic.List, because everything from the backtick on is cut.
            int i = name.IndexOf('`');

            if (i != -1)
            {
                return name.Substring(0, i);
            }
            else
            {
                return name;
            }
        }
    }
}
