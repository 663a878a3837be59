/*
 * Declares a single method that registers an experimental feature.
 */
namespace UiPath.Studio.Shell
{
    public interface IExpressionTextBoxEnhancementsFeatures
    {
        void RegisterExperimentalFeature();
    }
}
