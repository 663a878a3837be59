/*
 * Names the two Studio profiles, Business and Development, as string constants.
 */
namespace UiPath.Shared.Activities.Design
{
    internal static class StudioProfileKeys
    {
        #region Constants

        internal const string Business = "Business";

        internal const string Development = "Development";

        #endregion
    }
}
