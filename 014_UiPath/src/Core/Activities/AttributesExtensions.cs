/*
 * Builds readable names for types. FriendlyName turns a generic type into C#-like notation by
 * cutting the backtick arity suffix and recursing into each generic argument, while DisplayName
 * reads the first DisplayNameAttribute found through TypeDescriptor and returns null when there is
 * none.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;

namespace UiPath.Core.Activities
{
    public static class AttributesExtensions
    {

        public static string FriendlyName(this Type type)
        {
            if (type.IsGenericType)
            {
                var name = type.Name;
                // The runtime names generic types with a backtick and arity, as in Dictionary`2,
                // so cutting at the backtick leaves Dictionary; idx > 0 keeps the name whole when
                // there is no backtick.
                var idx = name.IndexOf('`');
                if (idx > 0)
                {
                    name = name.Substring(0, idx);
                }
                var subTypes = type.GetGenericArguments();
                var sb = new StringBuilder(name);

                sb.Append("<");
                // Every argument but the last gets a trailing comma and the last one closes the
                // bracket, so Dictionary<string, List<int>> yields
                // "Dictionary<String,List<Int32>>", with no spaces.
                for (int i = 0; i < subTypes.Length - 1; i++)
                {
                    sb.AppendFormat("{0},", subTypes[i].FriendlyName());
                }
                sb.AppendFormat("{0}>", subTypes[subTypes.Length - 1].FriendlyName());

                return sb.ToString();
            }

            return type.Name;
        }

        public static string DisplayName(this Type activity)
        {
            var attributes = TypeDescriptor.GetAttributes(activity)
                                            .OfType<DisplayNameAttribute>();

            if (attributes.Count() > 0)
            {
                return attributes.ElementAt(0).DisplayName;
            }

            return null;
        }
    }
}
