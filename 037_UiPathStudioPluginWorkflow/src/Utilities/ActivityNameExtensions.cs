/*
 * String helpers that classify activity type names by namespace prefix and reduce them to short
 * search names. The classification checks case-insensitive prefixes for the UiPath namespace and
 * for several system workflow namespaces. Each Strip helper removes one kind of decoration:
 * factory suffixes, generic arity, assembly details, namespace or a Design segment. The two Type
 * methods combine these, stripping factory suffixes only for UiPath or system activities and then
 * removing the generic arity.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    public static class ActivityNameExtensions
    {
        /// <summary>
        /// Most prefixes end with a dot so they match whole namespace segments. The Microsoft one
        /// has no dot, so it also matches longer names that begin with the same text.
        /// </summary>
        private const string SystemActivityAssemblyName = "System.Activities.Statements.";
        private const string SystemActivityCoreAssemblyName = "System.Activities.Core.Presentation.";
        private const string SystemActivityFactoriesAssemblyName = "System.Activities.Core.Presentation.Factories.";
        private const string MicrosoftActivitiesExtensionsAssemblyName = "Microsoft.Activities.Extensions";
        private const string WithBodyFactoryClassEnding = "WithBodyFactory";
        private const string WithDescriptorClassEnding = "WithDescriptor";
        private const string WithFactoryClassEnding = "Factory";
        private const string UipathActivityAssemblyName = "UiPath.";
        private const string DesignActivitiesPart = ".Design.";

        public static bool IsUiPathActivity(this string assemblyQualifiedActivityName)
        {
            if (string.IsNullOrEmpty(assemblyQualifiedActivityName))
            {
                return false;
            }

            // Case is ignored, so a name beginning with lowercase uipath. also counts.
            if (assemblyQualifiedActivityName.StartsWith(UipathActivityAssemblyName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsSystemActivity(this string assemblyQualifiedActivityName)
        {
            if (string.IsNullOrEmpty(assemblyQualifiedActivityName))
            {
                return false;
            }

            if (assemblyQualifiedActivityName.StartsWith(SystemActivityAssemblyName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (assemblyQualifiedActivityName.StartsWith(SystemActivityCoreAssemblyName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (assemblyQualifiedActivityName.StartsWith(SystemActivityFactoriesAssemblyName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (assemblyQualifiedActivityName.StartsWith(MicrosoftActivitiesExtensionsAssemblyName, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        public static bool IsUiPathOrSystemActivity(this string assemblyQualifiedActivityName)
        {
            return assemblyQualifiedActivityName.IsUiPathActivity() || assemblyQualifiedActivityName.IsSystemActivity();
        }

        public static string StripWithBodyFactory(this string activityName)
        {
            // Index is a nullable int: a null name gives null, and null > 0 is false, so null
            // passes through all three steps unchanged. WithBodyFactory is cut before Factory
            // because the reverse order would leave ForEachWithBodyFactory as ForEachWithBody.
            var index = activityName?.IndexOf(WithBodyFactoryClassEnding, StringComparison.OrdinalIgnoreCase);
            // A match at position 0 is ignored, so the name is never cut to empty. For example,
            // ForEachWithBodyFactory becomes ForEach.
            if (index > 0)
            {
                activityName = activityName.Substring(0, (int)index);
            }

            // This step cuts at the first Factory anywhere in the name and drops everything after
            // it.
            index = activityName?.IndexOf(WithFactoryClassEnding, StringComparison.OrdinalIgnoreCase);
            if (index > 0)
            {
                activityName = activityName.Substring(0, (int)index);
            }

            index = activityName?.IndexOf(WithDescriptorClassEnding, StringComparison.OrdinalIgnoreCase);
            if (index > 0)
            {
                activityName = activityName.Substring(0, (int)index);
            }

            return activityName;
        }

        public static string StripGenericArguments(this string activityName)
        {
            if (string.IsNullOrEmpty(activityName))
            {
                return activityName;
            }

            // A backtick marks generic arity in type names, so List`1 becomes List; with no
            // backtick, or one at position 0, the name is returned as is.
            var index = activityName.IndexOf('`');
            if (index <= 0)
            {
                return activityName;
            }

            return activityName.Substring(0, index);
        }

        public static string StripAssemblyInfo(this string activityName)
        {
            if (string.IsNullOrEmpty(activityName))
            {
                return activityName;
            }

            // The first comma ends the type name in an assembly-qualified name, so the comma and
            // everything after it are dropped.
            var index = activityName.IndexOf(',');
            if (index <= 0)
            {
                return activityName;
            }

            return activityName.Substring(0, index);
        }

        public static string StripNamespace(this string activityName)
        {
            var index = activityName.LastIndexOf('.');

            // A dot at the start or the end leaves the name unchanged; otherwise only the part
            // after the last dot is kept, so A.B.Foo gives Foo.
            if (index <= 0 || index >= activityName.Length - 1)
            {
                return activityName;
            }

            return activityName.Substring(index + 1);
        }

        public static string StripDesign(this string activityName)
        {
            if (string.IsNullOrEmpty(activityName))
            {
                return activityName;
            }

            var designIndex = activityName.IndexOf(DesignActivitiesPart);
            if (designIndex != -1)
            {
                // The removal covers one character less than the segment, which keeps its last
                // dot, so X.Design.Y becomes X.Y; only the first occurrence is removed.
                activityName = activityName.Remove(designIndex, DesignActivitiesPart.Length - 1);
            }

            return activityName;
        }

        public static string GetSearchClassNameFromDeclaringType(this Type type)
        {
            // Types outside the recognized prefixes keep their plain Name. A null
            // assembly-qualified name, as for generic type parameters, matches neither prefix set
            // and returns Name too.
            if (!type.AssemblyQualifiedName.IsUiPathOrSystemActivity())
            {
                return type.Name;
            }

            return type.Name.StripWithBodyFactory();
        }

        public static string GetSearchClassNameFromActivityType(this Type type)
        {
            // Suffixes are stripped before the arity, so a system type named ForEach`1 yields
            // ForEach.
            return type.GetSearchClassNameFromDeclaringType().StripGenericArguments();
        }
    }
}
