using System.Activities;

namespace UiPath.Shared.Activities.Services
{
    /// <summary>
    /// Literal arguments for the values that the designer's pickers choose, in the open project's
    /// expression language (Visual Basic until it is set).
    /// </summary>
    internal static class ArgumentFactoryHelper
    {
        public static Language ProjectLanguage { get; private set; } = Language.VisualBasic;

        public static void SetProjectLanguage(int language)
        {
            ProjectLanguage = language == (int)Language.CSharp ? Language.CSharp : Language.VisualBasic;
        }

        public static InArgument<T> CreateLiteralArgument<T>(T value) => new InArgument<T>(value);

        public static InArgument<string> CreateLiteralArgument(this string value) => CreateLiteralArgument<string>(value);
    }
}
