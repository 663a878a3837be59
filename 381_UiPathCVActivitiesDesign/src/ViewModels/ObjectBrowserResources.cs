/*
 * Maps object content names to display names for the object browser. CV descriptors use the CV
 * resources and targets use the core resources. Any other name, including null, maps to an empty
 * string.
 */
using UiPath.CV.Activities.Design.Properties;
using UiPath.Core.Activities.Design.Properties;

namespace UiPath.CV.Activities.Design.ViewModels
{
    internal class ObjectBrowserResources : UiPath.Core.Activities.Design.ViewModels.ObjectBrowserResources
    {
        public override string GetContentDisplayName(string contentName)
        {
            switch (contentName)
            {
                case "CVDescriptor":
                    return UiPath_CV_Activities_Design.ObjectContentDisplayName;
                case "Target":
                    return UiPath_Core_Activities_Design.ObjectContentDisplayNameTarget;
                case "PartialTarget":
                    return UiPath_Core_Activities_Design.ObjectContentDisplayNamePartialTarget;
                default:
                    return string.Empty;
            }
        }
    }
}
