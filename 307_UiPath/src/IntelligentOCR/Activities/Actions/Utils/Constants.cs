/*
 * Holds a single default timeout constant, 30000, shared by the actions code.
 */
namespace UiPath.IntelligentOCR.Activities.Actions.Utils
{
    internal static class Constants
    {
        public const int DefaultTimeout = 30000;
    }
}
