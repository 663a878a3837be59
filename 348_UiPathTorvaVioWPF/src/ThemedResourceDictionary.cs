/*
 * Rewrites a resource dictionary's source URI as it is assigned, putting the theme name that
 * Studio reports in place of the one in the URI. When no theme is reported, or the rewrite throws,
 * the error is traced and the URI is kept as given.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using UiPath.Activities.Contracts;

namespace UiPath.TorvaVio.WPF
{
    /// <summary>
    /// This class ensures that the original themed ResourceDictionary is changed to
    /// use the current UiPath Studio theme and apply the custom styling
    /// </summary>
    internal class ThemedResourceDictionary : ResourceDictionary
    {
        private static readonly Regex s_themeRegex =
            new Regex(@"(\w+)Theme", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        /// <summary>
        /// Hides the base Source, so only assignments made through this type are rewritten.
        /// </summary>
        public new Uri Source
        {
            get { return base.Source; }
            set { base.Source = UpdateWithCurrentTheme(value); }
        }

        private static Uri UpdateWithCurrentTheme(Uri uri)
        {
            try
            {
                var currentTheme = WorkflowDesignerContractRegistry.Instance?.Info?.CurrentTheme;

                if (!string.IsNullOrWhiteSpace(currentTheme))
                {
                    uri = UpdateWithTheme(uri, currentTheme);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error loading custom theme: {0}", ex);
            }

            return uri;
        }

        //for testing purposes
        internal static Uri UpdateWithTheme(Uri uri, string theme)
        {
            var uriStr = uri.ToString();
            // Each case-insensitive run of word characters followed by Theme is replaced whole:
            // with theme Dark, .../Styles/LightTheme.xaml becomes .../Styles/DarkTheme.xaml.
            uri = new Uri(s_themeRegex.Replace(uriStr, $"{theme}Theme"));

            return uri;
        }
    }
}
