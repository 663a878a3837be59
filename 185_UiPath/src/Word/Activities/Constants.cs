/*
 * Holds two filter name strings, Business and Development.
 */
namespace UiPath.Word.Activities
{
    internal static class Constants
    {
        public const string BusinessFilter = "Business";
        public const string DevelopmentFilter = "Development";
    }
}
