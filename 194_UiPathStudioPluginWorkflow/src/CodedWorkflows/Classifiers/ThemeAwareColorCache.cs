using System.Collections.Generic;
using System.Windows.Media;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Classifiers
{
    internal class ThemeAwareColorCache
    {
        private readonly Dictionary<string, Color> _dictionary = new Dictionary<string, Color>();

        /// <summary>
        /// Clearing first lets Add run again on re-initialisation without duplicate-key errors. 0
        /// loads light colours, 1 loads dark ones, and any other value leaves the cache empty.
        /// </summary>
        public void Initialize(int themeType)
        {
            _dictionary.Clear();
            switch(themeType)
            {
                case 0:
                    PopulateLighCache();
                    break;
                case 1:
                    PopulateDarkCache();
                    break;
            }
        }

        /// <summary>
        /// Opaque blue, used when the theme has no KeywordControl entry.
        /// </summary>
        public static Color DefaultKeywordColor { get => Color.FromArgb(255, 0, 0, 255); }

        /// <summary>
        /// Opaque teal, readable on both themes, used for an identifier classification that the theme
        /// has no entry for.
        /// </summary>
        public static Color DefaultIdentifierColor { get => Color.FromArgb(255, 43, 145, 175); }

        public static Color Black { get => Colors.Black; }

        public static Color White { get => Colors.White; }

        /// <summary>Background of the find and replace matches: a light amber on the light theme, a dark amber on the dark one.</summary>
        public static Color FindAndReplaceLightColor { get => Color.FromArgb(255, 255, 226, 160); }

        public static Color FindAndReplaceDarkColor { get => Color.FromArgb(255, 119, 92, 32); }

        /// <summary>Background of the references of the symbol at the caret: a light grey on the light theme, a dark grey on the dark one.</summary>
        public static Color HighlightReferencesLightColor { get => Color.FromArgb(255, 219, 224, 230); }

        public static Color HighlightReferencesDarkColor { get => Color.FromArgb(255, 72, 76, 82); }

        public bool TryGetColor(string key, out Color color)
        {
            return _dictionary.TryGetValue(key, out color);
        }

        private void PopulateLighCache()
        {
            _dictionary.Add("KeywordControl", Color.FromArgb(255, 143, 8, 196));
        }

        private void PopulateDarkCache()
        {
            _dictionary.Add("KeywordControl", Color.FromArgb(255, 216, 160, 223));
        }
    }
}
