namespace UiPath.Shared.Activities.Services
{
    /// <summary>
    /// The expression language of the open project, which new arguments' expressions are written in;
    /// Visual Basic until it is set.
    /// </summary>
    internal static class ArgumentFactoryHelper
    {
        public static Language ProjectLanguage { get; private set; } = Language.VisualBasic;

        public static void SetProjectLanguage(int language)
        {
            ProjectLanguage = language == (int)Language.CSharp ? Language.CSharp : Language.VisualBasic;
        }
    }
}
