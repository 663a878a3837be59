using System.Globalization;
using System.Resources;

namespace UiPath.Studio.Plugin.Svn.LocalizationResources
{
    /// <summary>
    /// The plug-in's texts (Resources.resx).
    /// </summary>
    public class Resources
    {
        private static ResourceManager resourceMan;

        internal Resources()
        {
        }

        public static ResourceManager ResourceManager =>
            resourceMan ?? (resourceMan = new ResourceManager("UiPath.Studio.Plugin.Svn.LocalizationResources.Resources", typeof(Resources).Assembly));

        public static CultureInfo Culture { get; set; }

        /// <summary>{0} is the item's Subversion state.</summary>
        public static string SvnLockedDescription => ResourceManager.GetString(nameof(SvnLockedDescription), Culture);
    }
}
