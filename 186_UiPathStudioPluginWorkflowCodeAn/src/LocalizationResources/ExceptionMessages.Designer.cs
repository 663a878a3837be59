using System.Globalization;
using System.Resources;

namespace UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources
{
    /// <summary>
    /// Strongly typed access to ExceptionMessages.resx.
    /// </summary>
    internal class ExceptionMessages
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager =>
            resourceMan ??= new ResourceManager("UiPath.Studio.Plugin.Workflow.CodeAnalysis.LocalizationResources.ExceptionMessages", typeof(ExceptionMessages).Assembly);

        internal static CultureInfo Culture
        {
            get => resourceCulture;
            set => resourceCulture = value;
        }

        internal static string ExpressionTokenizer_InvalidExpression => ResourceManager.GetString("ExpressionTokenizer_InvalidExpression", resourceCulture);

        internal static string ExpressionTokenizer_MismatchedConstructorIdentifier => ResourceManager.GetString("ExpressionTokenizer_MismatchedConstructorIdentifier", resourceCulture);

        internal static string ExpressionTokenizer_OutOfPositionNamedArguments => ResourceManager.GetString("ExpressionTokenizer_OutOfPositionNamedArguments", resourceCulture);

        internal static string ExpressionTokenizer_TooManyArgumentsInConstructor => ResourceManager.GetString("ExpressionTokenizer_TooManyArgumentsInConstructor", resourceCulture);

        internal static string ExpressionTokenizer_UnrecognizedArgument => ResourceManager.GetString("ExpressionTokenizer_UnrecognizedArgument", resourceCulture);
    }
}
