using UiPath.Studio.Activities.Api;

namespace UiPath.Shared.Activities.Services
{
    /// <summary>
    /// The language that new arguments' expressions are written in: the open project's, Visual Basic
    /// until it is set.
    /// </summary>
    internal static class ArgumentFactoryHelper
    {
        public static Language ProjectLanguage { get; private set; } = Language.VisualBasic;

        public static void SetProjectLanguage(ExpressionLanguage language)
        {
            ProjectLanguage = language == ExpressionLanguage.CSharp ? Language.CSharp : Language.VisualBasic;
        }
    }
}
