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
