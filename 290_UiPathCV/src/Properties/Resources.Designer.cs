// The element kind names; the texts were not in the sources, so the resources hold plain English ones.
using System.Globalization;
using System.Resources;

namespace UiPath.CV
{
    internal static class Resources
    {
        private static ResourceManager s_resourceManager;

        internal static ResourceManager ResourceManager =>
            s_resourceManager ??= new ResourceManager("UiPath.CV.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string TypeButton => ResourceManager.GetString(nameof(TypeButton), Culture);
        internal static string TypeInputBox => ResourceManager.GetString(nameof(TypeInputBox), Culture);
        internal static string TypeCheckBox => ResourceManager.GetString(nameof(TypeCheckBox), Culture);
        internal static string TypeRadioButton => ResourceManager.GetString(nameof(TypeRadioButton), Culture);
        internal static string TypeCloseButton => ResourceManager.GetString(nameof(TypeCloseButton), Culture);
        internal static string TypeMaximizeButton => ResourceManager.GetString(nameof(TypeMaximizeButton), Culture);
        internal static string TypeMinimizeButton => ResourceManager.GetString(nameof(TypeMinimizeButton), Culture);
        internal static string TypeIcon => ResourceManager.GetString(nameof(TypeIcon), Culture);
        internal static string TypeArrowButton => ResourceManager.GetString(nameof(TypeArrowButton), Culture);
        internal static string TypeCell => ResourceManager.GetString(nameof(TypeCell), Culture);
        internal static string Text => ResourceManager.GetString(nameof(Text), Culture);
        internal static string TypeImage => ResourceManager.GetString(nameof(TypeImage), Culture);
        internal static string TypeArea => ResourceManager.GetString(nameof(TypeArea), Culture);
        internal static string TypeAnyText => ResourceManager.GetString(nameof(TypeAnyText), Culture);
        internal static string TypeAnyWordGroup => ResourceManager.GetString(nameof(TypeAnyWordGroup), Culture);
        internal static string TypeAnyIcon => ResourceManager.GetString(nameof(TypeAnyIcon), Culture);
        internal static string Table => ResourceManager.GetString(nameof(Table), Culture);
        internal static string TableCell => ResourceManager.GetString(nameof(TableCell), Culture);
    }
}
