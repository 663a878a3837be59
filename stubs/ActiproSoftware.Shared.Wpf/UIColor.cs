// Stand-in for the colour type of the commercial controls: a colour held as hue, saturation and
// lightness, made lighter or darker by moving its lightness.
using System;
using System.Windows.Media;

namespace ActiproSoftware.Windows.Media
{
    public sealed class UIColor
    {
        private byte _alpha;
        private double _hue;
        private double _saturation;
        private double _lightness;

        private UIColor()
        {
        }

        public static UIColor FromColor(Color color)
        {
            double r = color.R / 255d, g = color.G / 255d, b = color.B / 255d;
            double max = Math.Max(r, Math.Max(g, b)), min = Math.Min(r, Math.Min(g, b));
            var result = new UIColor { _alpha = color.A, _lightness = (max + min) / 2 };
            var delta = max - min;
            if (delta > 0)
            {
                result._saturation = result._lightness > 0.5 ? delta / (2 - max - min) : delta / (max + min);
                var hue = max == r ? (g - b) / delta + (g < b ? 6 : 0)
                    : max == g ? (b - r) / delta + 2
                    : (r - g) / delta + 4;
                result._hue = hue / 6;
            }

            return result;
        }

        /// <summary>Reads "#RGB", "#RRGGBB", "#AARRGGBB" or a colour name.</summary>
        public static UIColor FromWebColor(string webColor) => FromColor((Color)ColorConverter.ConvertFromString(webColor));

        /// <summary>The hue, as a fraction (0 to 1) of the colour wheel.</summary>
        public double HlsHue => _hue;

        /// <summary>The lightness, 0 (black) to 1 (white).</summary>
        public double HlsLightness => _lightness;

        /// <summary>The saturation, 0 (grey) to 1.</summary>
        public double HlsSaturation => _saturation;

        /// <summary>
        /// Makes the colour stand out on a background of the given hue, lightness and saturation (the background's
        /// hue and saturation don't change it): a colour on the same side of mid lightness as the background has its
        /// lightness mirrored (a dark colour on a dark background turns light); with <paramref name="alwaysMirror"/>
        /// every colour has.
        /// </summary>
        public void AdaptToBackground(double backgroundHue, double backgroundLightness, double backgroundSaturation, bool alwaysMirror)
        {
            if (alwaysMirror || (_lightness < 0.5) == (backgroundLightness < 0.5))
            {
                _lightness = 1 - _lightness;
            }
        }

        /// <summary>Moves the lightness the given fraction (0 to 1) of the way to white.</summary>
        public void Lighten(double amount) => _lightness += (1 - _lightness) * Clamp(amount);

        /// <summary>Moves the lightness the given fraction (0 to 1) of the way to black.</summary>
        public void Darken(double amount) => _lightness -= _lightness * Clamp(amount);

        public Color ToColor()
        {
            if (_saturation == 0)
            {
                var grey = ToByte(_lightness);
                return Color.FromArgb(_alpha, grey, grey, grey);
            }

            var q = _lightness < 0.5 ? _lightness * (1 + _saturation) : _lightness + _saturation - _lightness * _saturation;
            var p = 2 * _lightness - q;
            return Color.FromArgb(_alpha, ToByte(HueToRgb(p, q, _hue + 1d / 3)), ToByte(HueToRgb(p, q, _hue)), ToByte(HueToRgb(p, q, _hue - 1d / 3)));
        }

        private static double HueToRgb(double p, double q, double t)
        {
            if (t < 0) t += 1;
            if (t > 1) t -= 1;
            if (t < 1d / 6) return p + (q - p) * 6 * t;
            if (t < 1d / 2) return q;
            if (t < 2d / 3) return p + (q - p) * (2d / 3 - t) * 6;
            return p;
        }

        private static double Clamp(double value) => Math.Max(0, Math.Min(1, value));

        private static byte ToByte(double value) => (byte)Math.Round(Clamp(value) * 255);
    }
}
