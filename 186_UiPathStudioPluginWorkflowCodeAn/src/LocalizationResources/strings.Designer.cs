using System.Globalization;
using System.Resources;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources
{
    /// <summary>
    /// Strongly typed access to strings.resx.
    /// </summary>
    internal class strings
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources.strings", typeof(strings).Assembly);

        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static string ConditionBuilderAnd => ResourceManager.GetString("ConditionBuilderAnd", resourceCulture);

        internal static string ConditionBuilderOr => ResourceManager.GetString("ConditionBuilderOr", resourceCulture);

        internal static string ConditionBuilderGreaterThan => ResourceManager.GetString("ConditionBuilderGreaterThan", resourceCulture);

        internal static string ConditionBuilderGreaterThanOrEqual => ResourceManager.GetString("ConditionBuilderGreaterThanOrEqual", resourceCulture);

        internal static string ConditionBuilderLessThan => ResourceManager.GetString("ConditionBuilderLessThan", resourceCulture);

        internal static string ConditionBuilderLessThanOrEqual => ResourceManager.GetString("ConditionBuilderLessThanOrEqual", resourceCulture);

        internal static string ConditionBuilderEquals => ResourceManager.GetString("ConditionBuilderEquals", resourceCulture);

        internal static string ConditionBuilderNotEquals => ResourceManager.GetString("ConditionBuilderNotEquals", resourceCulture);

        internal static string ConditionBuilderIsEmpty => ResourceManager.GetString("ConditionBuilderIsEmpty", resourceCulture);

        internal static string ConditionBuilderIsNotEmpty => ResourceManager.GetString("ConditionBuilderIsNotEmpty", resourceCulture);

        internal static string ConditionBuilderIsTrue => ResourceManager.GetString("ConditionBuilderIsTrue", resourceCulture);

        internal static string ConditionBuilderIsFalse => ResourceManager.GetString("ConditionBuilderIsFalse", resourceCulture);

        internal static string ConditionBuilderStartsWith => ResourceManager.GetString("ConditionBuilderStartsWith", resourceCulture);

        internal static string ConditionBuilderEndsWith => ResourceManager.GetString("ConditionBuilderEndsWith", resourceCulture);

        internal static string ConditionBuilderContains => ResourceManager.GetString("ConditionBuilderContains", resourceCulture);

        internal static string ConditionBuilderIsNumeric => ResourceManager.GetString("ConditionBuilderIsNumeric", resourceCulture);

        internal static string ConditionBuilderIsNotNumeric => ResourceManager.GetString("ConditionBuilderIsNotNumeric", resourceCulture);
    }
}
