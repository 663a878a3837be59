/*
 * Declares two toolbox filter names; the DevelopmentFilter value is applied to an activity's
 * toolbox item filter.
 */
namespace UiPath.Presentations.Activities
{
    internal class Constants
    {
        public const string BusinessFilter = "Business";

        public const string DevelopmentFilter = "Development";
    }
}
