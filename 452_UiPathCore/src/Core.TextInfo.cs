using System.Drawing;

namespace UiPath.Core
{
    /// <summary>
    /// Represents text information.
    /// </summary>
    public class TextInfo
    {
        private UiTextInfo _uiTextInfo;

        /// <summary>
        /// Setting this copies text, color and bounds from the framework object into the public
        /// properties.
        /// </summary>
        internal UiTextInfo UiTextInfo
        {
            get
            {
                return _uiTextInfo;
            }

            set
            {
                _uiTextInfo = value;
                // A null value throws NullReferenceException here.
                Text = _uiTextInfo.text;
                Color = _uiTextInfo.color;
                // The region is built through the uiRegion setter, which reads the framework
                // rectangle as left, top, width and height.
                Region = new Region { uiRegion = UiTextInfo.rectangle };
            }
        }

        /// <summary>
        /// Gets the text that was retrieved from the parsed region.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Gets the color of the retrieved text.
        /// </summary>
        public uint Color { get; private set; }

        /// <summary>
        /// Gets the region (bounds) where the text was retrieved from.
        /// </summary>
        public Region Region { get; private set; }

        /// <summary>
        /// Creates a new TextInfo
        /// </summary>
        public TextInfo()
        {
        }

        /// <summary>
        /// Creates a new TextInfo
        /// </summary>
        public TextInfo(string text, Rectangle region)
        {
            // This constructor leaves Color at zero.
            this.Text = text;
            this.Region = new Region { Rectangle = region };
        }
    }
}
