using System.Globalization;
using System.Resources;

namespace UiPath.Core.Activities.Design.Properties
{
    /// <summary>
    /// Texts of the core activities designers, from UiPath.Core.Activities.Design.resx.
    /// </summary>
    internal static class UiPath_Core_Activities_Design
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.Core.Activities.Design.Properties.UiPath.Core.Activities.Design", typeof(UiPath_Core_Activities_Design).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string ObjectContentDisplayNameTarget => ResourceManager.GetString("ObjectContentDisplayNameTarget", Culture);

        internal static string ObjectContentDisplayNamePartialTarget => ResourceManager.GetString("ObjectContentDisplayNamePartialTarget", Culture);
    }
}
