/*
 * Reports whether the hosting view-model framework supports a named feature, answering false
 * whenever the check throws.
 */
namespace UiPath.Shared.Contracts
{
    internal static class ViewModelsContract
    {
        public static bool HasFeature(string feature)
        {
            try
            {
                return HasFeatureInternal(feature);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// A failure to load FeatureChecker also surfaces at the call inside HasFeature's try.
        /// </summary>
        private static bool HasFeatureInternal(string feature)
        {
            return System.Activities.ViewModels.FeatureChecker.HasFeature(feature);
        }
    }
}
