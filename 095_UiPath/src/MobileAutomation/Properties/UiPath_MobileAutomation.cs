using System.Globalization;
using System.Resources;

namespace UiPath.MobileAutomation.Properties
{
    /// <summary>
    /// The package's texts (UiPath_MobileAutomation.resx), by key.
    /// </summary>
    internal static class UiPath_MobileAutomation
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.MobileAutomation.Properties.UiPath_MobileAutomation", typeof(UiPath_MobileAutomation).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string CategoryMobileAutomation => ResourceManager.GetString(nameof(CategoryMobileAutomation), Culture);

        internal static string CategoryCommon => ResourceManager.GetString(nameof(CategoryCommon), Culture);

        internal static string PropertyTimeout => ResourceManager.GetString(nameof(PropertyTimeout), Culture);

        internal static string PropertyTimeoutDescription => ResourceManager.GetString(nameof(PropertyTimeoutDescription), Culture);

        internal static string TargetEmptyValidationMessage => ResourceManager.GetString(nameof(TargetEmptyValidationMessage), Culture);

        internal static string CopiedToClipboardLabel => ResourceManager.GetString(nameof(CopiedToClipboardLabel), Culture);
    }
}
