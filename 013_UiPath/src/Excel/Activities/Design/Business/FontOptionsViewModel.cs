/*
 * Holds the font choices of the format dialog and converts them to and from a FontOptions value.
 * Only FontFamily, Color and FillColor raise PropertyChanged, and they raise it only when the new
 * value differs from the stored one. Style, UnderlineStyle and Size change without notice. A null
 * source or a blank family name falls back to Calibri, regular style, no underline, size 11, black
 * text and a transparent fill.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace UiPath.Excel.Activities.Design.Business
{
    public class FontOptionsViewModel : INotifyPropertyChanged
    {
        public FontFamily FontFamily
        {
            get => _currentFontFamily;
            set
            {
                // A null family is ignored, so the stored family is never null and ToFontOptions
                // can always read its Name.
                if (value == null || _currentFontFamily.Equals(value))
                    return;
                _currentFontFamily = value;
                OnPropertyChanged(nameof(FontFamily));
            }
        }
        public ExcelRangeFontStyle Style { get; set; }

        public ExcelRangeUnderlineStyle UnderlineStyle { get; set; }

        public double Size { get; set; }

        public Color Color
        {
            get => _currentColor;
            set
            {
                // Color.Equals compares the name state as well as the ARGB value, so replacing
                // Color.Black with an unnamed black still counts as a change.
                if (_currentColor.Equals(value))
                    return;
                _currentColor = value;
                OnPropertyChanged(nameof(Color));
            }
        }

        public Color FillColor
        {
            get => _currentFillColor;
            set
            {
                if (_currentFillColor.Equals(value))
                    return;
                _currentFillColor = value;
                OnPropertyChanged(nameof(FillColor));
            }
        }

        internal FontOptions ToFontOptions()
        {
            return new FontOptions
            {
                FontFamilyName = FontFamily.Name,
                Style = Style,
                UnderlineStyle = UnderlineStyle,
                Size = Size,
                Color = Color,
                FillColor = FillColor
            };
        }

        /// <summary>
        /// With a null source, each property takes its default. The family name is turned into a
        /// FontFamily here, so the setter's null check never rejects it.
        /// </summary>
        internal static FontOptionsViewModel FromFontOptions(FontOptions fontOptions)
        {
            return new FontOptionsViewModel
            {
                FontFamily = string.IsNullOrWhiteSpace(fontOptions?.FontFamilyName) ? new FontFamily("Calibri") :  new FontFamily(fontOptions?.FontFamilyName),
                Style = fontOptions?.Style ?? ExcelRangeFontStyle.Regular,
                UnderlineStyle = fontOptions?.UnderlineStyle ?? ExcelRangeUnderlineStyle.None,
                Size = fontOptions?.Size ?? 11,
                Color = fontOptions?.Color ?? Color.Black,
                FillColor = fontOptions?.FillColor ?? Color.Transparent
            };
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These start at the same defaults FromFontOptions uses, so a new instance already has a
        /// non-null family.
        /// </summary>
        private FontFamily _currentFontFamily = new FontFamily("Calibri");
        private Color _currentColor = Color.Black;
        private Color _currentFillColor = Color.Transparent;
    }
}
