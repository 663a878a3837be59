/*
 * Looks up a Style by key, first in the dictionary at ResourceUri and then in the application's
 * resources.
 */
using System.Windows;
using UiPath.Studio.App.Desktop.Resources;

namespace UiPath.Studio.Shared.Converters
{
    public class LogStyleConverter : ResourceConverterBase<Style>
    {
        private ResourceLocator _applicationCurrentLocator;

        /// <summary>
        /// The application-resources locator exists only after ResourceUri has been set. Until then
        /// it is null and the fallback lookup is skipped.
        /// </summary>
        protected override void OnResourceUriChanged(System.Uri uri)
        {
            _applicationCurrentLocator = new ResourceLocator();
            base.OnResourceUriChanged(uri);
        }

        protected override Style GetResource(string searchString)
        {
            var style = base.GetResource(searchString);

            return style ?? _applicationCurrentLocator?.GetFromKey<Style>(searchString);
        }
    }
}
