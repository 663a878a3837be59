/*
 * Default size, border, colour and shadow settings for the callout, all settable. CallOutWindow
 * adds twice ControlMargin to Width and Height to size the window. CalloutTargetAdapter builds its
 * own default instance and takes its margins from it.
 */
using System.Windows.Media;

namespace UiPath.Callout.CallOutWindow
{
    public class CallOutControlStyle
    {
        public uint AnchorWidth { get; set; } = 31;
        public uint AnchorHeight { get; set; } = 16;
        public uint ContentMargin { get; set; } = 2;
        public uint ControlMargin { get; set; } = 5;
        public uint BorderThickness { get; set; } = 1;
        /// <summary>
        /// Black at alpha 50 of 255, so the border is a faint translucent line rather than solid
        /// black.
        /// </summary>
        public Color BorderColor { get; set; } = Color.FromArgb(50,0,0,0);
        public Color BackgroundColor { get; set; } = Colors.White;
        public uint RadiusX { get; set; } = 2;
        public uint RadiusY { get; set; } = 2;
        public Color ShadowColor { get; set; } = Colors.Black;
        public double ShadowOpacity { get; set; } = 0.42;
        public int ShadowDirection { get; set; } = -135;
        public int ShadowDepth { get; set; } = 5;
        public int BlurRadius { get; set; } = 5;
        public int Width { get; set; } = 400;
        public int Height { get; set; } = 246;
    }
}
