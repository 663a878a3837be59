using System.Collections.Generic;
using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Highlighting.Implementation;
using UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers;

namespace UiPath.Studio.Plugin.Workflow.Themes
{
    /// <summary>
    /// The look of the workflow domain's syntax editors for the current theme: the highlighting
    /// styles of the classification types they colour, and whether their lists show the dark or the
    /// light image set.
    /// </summary>
    public static class SyntaxEditorHelper
    {
        private static readonly Dictionary<string, IClassificationType> s_classificationTypes = new Dictionary<string, IClassificationType>();
        private static readonly ThemeAwareColorCache s_colors = new ThemeAwareColorCache();

        /// <summary>The styles the editors draw with, by classification type.</summary>
        public static HighlightingStyleRegistry HighlightingStyleRegistry { get; } = new HighlightingStyleRegistry();

        public static bool UsesDarkImageSet { get; private set; }

        /// <summary>Restyles every type the helper knows of with the theme's colours.</summary>
        public static void UpdateHighlightingStyleRegistryForThemeChange(bool isDarkTheme)
        {
            s_colors.Initialize(isDarkTheme ? 1 : 0);
            foreach (var classificationType in s_classificationTypes.Values)
            {
                Register(classificationType, overwrite: true);
            }
        }

        public static void UpdateImageSetForThemeChange(bool isDarkTheme)
        {
            UsesDarkImageSet = isDarkTheme;
        }

        /// <summary>
        /// Registers the classification types the editors colour that have no style yet (the
        /// control keywords), with the current theme's colours.
        /// </summary>
        public static void RegisterMissingProperties()
        {
            const string keywordControl = "KeywordControl";
            if (!s_classificationTypes.TryGetValue(keywordControl, out var classificationType))
            {
                classificationType = new ClassificationType(keywordControl, keywordControl);
                s_classificationTypes[keywordControl] = classificationType;
            }

            Register(classificationType, overwrite: false);
        }

        private static void Register(IClassificationType classificationType, bool overwrite)
        {
            if (!s_colors.TryGetColor(classificationType.Key, out var color))
            {
                color = ThemeAwareColorCache.DefaultKeywordColor;
            }

            HighlightingStyleRegistry.Register(classificationType, new HighlightingStyle(color), overwrite);
        }
    }
}
