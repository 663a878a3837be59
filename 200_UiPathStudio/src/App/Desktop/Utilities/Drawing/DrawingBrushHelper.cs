using System;
using System.Windows.Media;
using UiPath.Studio.App.Desktop.Resources;

namespace UiPath.Studio.App.Desktop.Utilities.Drawing
{
    public static class DrawingBrushHelper
    {
        /// <summary>
        /// The drawing brush that a "uipath://[assembly;]path/key" address names: the resource under
        /// the key in the dictionary at the path; null for any other text.
        /// </summary>
        public static DrawingBrush FromUiPathUri(string uri)
        {
            var definition = ResourceUriDefinition.FromUiPathUriString(uri);
            return definition == null
                ? null
                : new ResourceLocator(new Uri(definition.DictionaryFullPath, UriKind.Absolute)).GetFromKey<DrawingBrush>(definition.DictionaryKey);
        }
    }
}
