using System;
using System.Linq;

namespace UiPath.Studio.DataBaseServer.Shared.Extensions
{
    /// <summary>
    /// A type's name as XAML writes it, "{clr-namespace:Namespace;assembly=Assembly}Name" (generic types keep
    /// their arity, "ForEach`1"), and the type read back from such a name.
    /// </summary>
    public static class XamlTypeNameExtensions
    {
        private const string ClrNamespacePrefix = "clr-namespace:";
        private const string AssemblyPrefix = ";assembly=";

        public static string GetXamlTypeName(this Type type)
        {
            if (type == null)
            {
                return null;
            }

            return "{" + ClrNamespacePrefix + type.Namespace + AssemblyPrefix + type.Assembly.GetName().Name + "}" + type.Name;
        }

        /// <summary>
        /// The type that a name of <see cref="GetXamlTypeName"/>'s form stands for, among the assemblies that are
        /// loaded or can be loaded by name; null when the name has another form or no such type is found.
        /// </summary>
        public static Type TryParseXamlType(this string xamlTypeName)
        {
            if (string.IsNullOrEmpty(xamlTypeName) || xamlTypeName[0] != '{')
            {
                return null;
            }

            var end = xamlTypeName.IndexOf('}');
            if (end < 0 || end == xamlTypeName.Length - 1)
            {
                return null;
            }

            var xmlNamespace = xamlTypeName.Substring(1, end - 1);
            var name = xamlTypeName.Substring(end + 1);
            if (!xmlNamespace.StartsWith(ClrNamespacePrefix, StringComparison.Ordinal))
            {
                return null;
            }

            var clrNamespace = xmlNamespace.Substring(ClrNamespacePrefix.Length);
            string assemblyName = null;
            var assemblyIndex = clrNamespace.IndexOf(AssemblyPrefix, StringComparison.Ordinal);
            if (assemblyIndex >= 0)
            {
                assemblyName = clrNamespace.Substring(assemblyIndex + AssemblyPrefix.Length);
                clrNamespace = clrNamespace.Substring(0, assemblyIndex);
            }

            var fullName = string.IsNullOrEmpty(clrNamespace) ? name : clrNamespace + "." + name;
            try
            {
                var type = assemblyName == null ? null : Type.GetType(fullName + ", " + assemblyName, false);
                return type ?? AppDomain.CurrentDomain.GetAssemblies()
                    .Where(a => assemblyName == null || a.GetName().Name == assemblyName)
                    .Select(a => a.GetType(fullName, false))
                    .FirstOrDefault(t => t != null);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
