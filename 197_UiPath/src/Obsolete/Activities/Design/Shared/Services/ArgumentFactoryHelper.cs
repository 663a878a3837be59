namespace UiPath.Obsolete.Activities.Design.Shared.Services
{
    /// <summary>
    /// The expression language that the obsolete activities' designers write new arguments in; Visual
    /// Basic until it is set.
    /// </summary>
    internal static class ArgumentFactoryHelper
    {
        public static int ProjectLanguage { get; private set; }

        public static void SetProjectLanguage(int language)
        {
            ProjectLanguage = language;
        }
    }
}
