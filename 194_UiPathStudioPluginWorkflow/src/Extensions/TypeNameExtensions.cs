using System;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Reads type names as the activity loader compares them (the generic arity and namespace
    /// are stripped by Utilities.ActivityNameExtensions).
    /// </summary>
    public static class TypeNameExtensions
    {
        private const string WithBodyFactorySuffix = "WithBodyFactory";
        private const string WithDescriptionSuffix = "WithDescription";

        /// <summary>
        /// The name of the activity that a template factory named XWithBodyFactory or
        /// XWithDescription makes: X.
        /// </summary>
        public static string StripWithBodyFactoryAndWithDescription(this string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return typeName;
            }

            foreach (var suffix in new[] { WithBodyFactorySuffix, WithDescriptionSuffix })
            {
                if (typeName.EndsWith(suffix, StringComparison.Ordinal))
                {
                    return typeName.Substring(0, typeName.Length - suffix.Length);
                }
            }

            return typeName;
        }

        /// <summary>
        /// The type of that (assembly qualified or full) name, looked up in the loaded assemblies
        /// too; null when none has it.
        /// </summary>
        public static Type TryGetType(this string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            return Type.GetType(typeName, false)
                ?? AppDomain.CurrentDomain.GetAssemblies()
                    .Where(assembly => !assembly.IsDynamic)
                    .Select(assembly => assembly.GetType(typeName, false))
                    .FirstOrDefault(type => type != null);
        }
    }
}
