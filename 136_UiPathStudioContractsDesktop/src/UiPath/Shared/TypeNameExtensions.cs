using System;
using System.Linq;

namespace UiPath.Shared
{
    public static class TypeNameExtensions
    {
        /// <summary>
        /// The type's name as C# writes it: without the arity suffix, with its type arguments in angle
        /// brackets and arrays as "[]" (List`1 of String gives "List&lt;String&gt;"). The type's own name is
        /// namespace-qualified with <paramref name="useFullName"/>, its type arguments' names with
        /// <paramref name="useFullNameForArguments"/>.
        /// </summary>
        public static string FriendlyName(this Type type, bool useFullName, bool useFullNameForArguments)
        {
            if (type.IsArray)
            {
                return type.GetElementType().FriendlyName(useFullName, useFullNameForArguments) + "[" + new string(',', type.GetArrayRank() - 1) + "]";
            }

            var name = useFullName && type.Namespace != null ? type.Namespace + "." + type.Name : type.Name;
            if (!type.IsGenericType)
            {
                return name;
            }

            var index = name.IndexOf('`');
            if (index > 0)
            {
                name = name.Substring(0, index);
            }

            return $"{name}<{string.Join(", ", type.GetGenericArguments().Select(t => t.FriendlyName(useFullNameForArguments, useFullNameForArguments)))}>";
        }
    }
}
