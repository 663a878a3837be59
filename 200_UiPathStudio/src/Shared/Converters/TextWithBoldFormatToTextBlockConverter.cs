/*
 * Renders a string with <b>…</b> markers as a wrapping TextBlock. The marked parts become runs in
 * BoldFontWeight, the rest stays plain, and the markers are dropped. The class derives from
 * DependencyObject so BoldFontWeight can be set or bound where the converter is declared in XAML.
 * Any exception returns a TextBlock with the raw input.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace UiPath.Studio.Shared.Converters
{
    public class TextWithBoldFormatToTextBlockConverter : DependencyObject, IValueConverter
    {
        /// <summary>
        /// The default value for bold font weight is SemiBold
        /// </summary>
        public static readonly DependencyProperty BoldFontWeightProperty =
            DependencyProperty.Register(nameof(BoldFontWeight), typeof(FontWeight), typeof(TextWithBoldFormatToTextBlockConverter),
                                        new PropertyMetadata(FontWeights.SemiBold));

        /// <summary>
        /// Read on each Convert call and copied into each Run, so a change affects only later
        /// conversions.
        /// </summary>
        public FontWeight BoldFontWeight
        {
            get => (FontWeight)GetValue(BoldFontWeightProperty);
            set => SetValue(BoldFontWeightProperty, value);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var sourceText = value as string;
            // Null or blank input gives a TextBlock that does not wrap.
            if (string.IsNullOrWhiteSpace(sourceText))
            {
                return new TextBlock
                {
                    Text = sourceText
                };
            }

            try
            {
                TextBlock textBlock = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap,
                };

                string start = "<b>";
                string end = "</b>";

                // The lazy group keeps "<b>a</b> and <b>b</b>" as two matches instead of one.
                // Because '.' does not match a newline, a bold span that crosses lines stays as
                // literal text, and the markers are case-sensitive.
                string pattern = $@"{start}(.*?){end}";
                Regex rx = new Regex(pattern);

                var matchCollections = rx.Matches(sourceText);
                if (matchCollections == null || matchCollections.Count == 0)
                {
                    textBlock.Inlines.Add(sourceText);
                    return textBlock;
                }

                foreach (Match match in matchCollections)
                {
                    // Each match is located in the remaining text. For example, "Press <b>Save</b>
                    // now" yields "Press ", bold "Save", then " now" from the trailing step.
                    int index = sourceText.IndexOf(match.Value);
                    string beforeText = sourceText.Substring(0, index);
                    textBlock.Inlines.Add(beforeText);

                    // The match length minus both markers: "<b>Save</b>" gives 11 - 3 - 4 = 4,
                    // while "<b></b>" gives 0, so no run is added and the markers are dropped.
                    int length = match.Value.Length - start.Length - end.Length;
                    if (length > 0)
                    {
                        string boldText = match.Value.Substring(start.Length, length);

                        var hyperLinkText = new Run(boldText) { FontWeight = BoldFontWeight };
                        textBlock.Inlines.Add(hyperLinkText);
                    }
                    sourceText = sourceText.Substring(index + match.Value.Length);
                }

                if (!string.IsNullOrEmpty(sourceText))
                {
                    textBlock.Inlines.Add(sourceText);
                }

                return textBlock;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                return new TextBlock
                {
                    Text = value as string
                };
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
