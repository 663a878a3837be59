using System.Globalization;
using System.Resources;

namespace UiPath.CV.Activities.Design.Properties
{
    /// <summary>
    /// Texts and links of the computer vision designers, from UiPath.CV.Activities.Design.resx.
    /// </summary>
    internal static class UiPath_CV_Activities_Design
    {
        private static ResourceManager _resourceManager;

        internal static ResourceManager ResourceManager =>
            _resourceManager ??= new ResourceManager("UiPath.CV.Activities.Design.Properties.UiPath.CV.Activities.Design", typeof(UiPath_CV_Activities_Design).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string ObjectContentDisplayName => ResourceManager.GetString("ObjectContentDisplayName", Culture);

        internal static string MessageBoxTitleInfo => ResourceManager.GetString("MessageBoxTitleInfo", Culture);

        internal static string MessageBoxTitleWarning => ResourceManager.GetString("MessageBoxTitleWarning", Culture);

        internal static string MessageBoxTitleError => ResourceManager.GetString("MessageBoxTitleError", Culture);

        internal static string MessageBoxTitleQuestion => ResourceManager.GetString("MessageBoxTitleQuestion", Culture);

        internal static string TermsAndConditionsLink => ResourceManager.GetString("TermsAndConditionsLink", Culture);

        internal static string PrivacyLink => ResourceManager.GetString("PrivacyLink", Culture);

        internal static string LicenseLink => ResourceManager.GetString("LicenseLink", Culture);
    }
}
