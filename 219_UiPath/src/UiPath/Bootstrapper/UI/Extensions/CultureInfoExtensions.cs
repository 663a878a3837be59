/*
 * Builds a display name for a culture from its native name. It capitalizes the first letter and,
 * for listed cultures, appends the country name and a localized "Beta" marker.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UiPath.Bootstrapper.UI.Localization;

namespace UiPath.Bootstrapper.UI.Extensions
{
    public static class CultureInfoExtensions
    {
        private static CultureInfo EnglishCulture = new CultureInfo("en-US");

        public static string GetCustomName(
            this CultureInfo culture,
            IEnumerable<string> betaCultureNames,
            IEnumerable<string> countrySpecificCultureNames)
        {
            // The invariant culture has no region, and RegionInfo cannot be built from it, so
            // en-US supplies the names and the resource lookup instead.
            CultureInfo cultureToUse = culture.Name == CultureInfo.InvariantCulture.Name
                ? EnglishCulture
                : culture;

            string cultureName = cultureToUse.NativeName;
            string countryName = new RegionInfo(cultureToUse.Name).NativeName;
            // Cuts the name at the first "(". For example, "français (France)" becomes "français "
            // with a trailing space, and the next line turns it into "Français ".
            string spacedName = cultureName.Contains('(') ? cultureName.Substring(0, cultureName.IndexOf('(')) : cultureName;
            string combinedCustomName = spacedName.Substring(0, 1).ToUpper() + spacedName.Substring(1);

            // Both lists are matched against the original culture's Name, not against
            // cultureToUse.
            string finalCustomName = countrySpecificCultureNames.Contains(culture.Name)
                ? $"{combinedCustomName} ({countryName})"
                : combinedCustomName;

            return betaCultureNames.Contains(culture.Name)
                ? $"{finalCustomName} ({Resources.ResourceManager.GetString("Beta", cultureToUse)})"
                : finalCustomName;
        }
    }
}
