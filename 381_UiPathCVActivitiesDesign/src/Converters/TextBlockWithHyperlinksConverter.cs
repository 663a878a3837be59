/*
 * Turns a string with tagged spans into a TextBlock whose tagged parts become clickable links.
 * Convert works through the regex matches in order. Text before each match becomes a plain run.
 * The inner text becomes a Hyperlink with a resource URL chosen by the tag. Only the rest of the
 * text is kept for the next match. Every hyperlink shares one static handler that opens its URI.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Navigation;
using UiPath.CV.Activities.Design.Properties;

namespace UiPath.CV.Activities.Design.Converters
{
    public class TextBlockWithHyperlinksConverter : IValueConverter
    {
        /// <summary>
        /// All three begin tags are 11 characters long and all end tags are 12, and Convert
        /// measures every match with the terms tags, so any new tag must keep these lengths.
        /// </summary>
        private const string TermsBeginTag = "<termstext>";
        private const string TermsEndTag   = "</termstext>";

        private const string PrivacyBeginTag = "<prvcytext>";
        private const string PrivacyEndTag   = "</prvcytext>";

        private const string LicenseBeginTag = "<licensetx>";
        private const string LicenseEndTag   = "</licensetx>";

        /// <summary>
        /// Lazy groups make each match stop at the first closing tag of its kind; matches come back
        /// left to right and never overlap.
        /// </summary>
        private static readonly Regex s_regex = new Regex($"{TermsBeginTag}(.*?){TermsEndTag}|{PrivacyBeginTag}(.*?){PrivacyEndTag}|{LicenseBeginTag}(.*?){LicenseEndTag}",
            RegexOptions.Compiled);

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var text = value as string;
            // Null, empty or whitespace-only input skips parsing and yields an unwrapped
            // TextBlock.
            if (string.IsNullOrWhiteSpace(text))
            {
                return new TextBlock
                {
                    Text = text
                };
            }

            try
            {
                var textBlock = new TextBlock
                {
                    TextWrapping = TextWrapping.Wrap,
                    TextAlignment = TextAlignment.Left
                };

                var linkMatches = s_regex.Matches(text);

                if (linkMatches.Count == 0)
                {
                    textBlock.Inlines.Add(text);
                    return textBlock;
                }

                foreach (Match match in linkMatches)
                {
                    // text is trimmed after each match, so the first ordinal occurrence of this
                    // match is the match itself and all before it is plain text.
                    var startLinkIndex = text.IndexOf(match.Value, StringComparison.Ordinal);
                    
                    var regularText = text.Substring(0, startLinkIndex);
                    if (!string.IsNullOrEmpty(regularText))
                    {
                        textBlock.Inlines.Add(regularText);
                    }
                    
                    // Example: "<termstext>terms</termstext>" is 28 characters, minus 11 and 12
                    // leaves 5; an empty tag pair gives 0 and adds no hyperlink.
                    var linkTextLength = match.Value.Length - TermsBeginTag.Length - TermsEndTag.Length;
                    if (linkTextLength > 0)
                    { 
                        // Privacy is the default; only the first 11 characters are compared to
                        // choose terms or license instead.
                        var linkUrl = Design.Properties.UiPath_CV_Activities_Design.PrivacyLink;

                        if (match.Value.Substring(0, TermsBeginTag.Length) == TermsBeginTag)
                        {
                            linkUrl = Design.Properties.UiPath_CV_Activities_Design.TermsAndConditionsLink;
                        }
                        else if (match.Value.Substring(0, TermsBeginTag.Length) == LicenseBeginTag)
                        {
                            linkUrl = Design.Properties.UiPath_CV_Activities_Design.LicenseLink;
                        }

                        var hyperlink = new Hyperlink(new Run(match.Value.Substring(TermsBeginTag.Length, linkTextLength)))
                        {
                            NavigateUri = new Uri(linkUrl)
                        };

                        hyperlink.RequestNavigate += HyperlinkOnRequestNavigate;

                        textBlock.Inlines.Add(hyperlink);
                    }

                    // For "Read <termstext>terms</termstext> now" this leaves " now", which is
                    // added after the loop as the last run.
                    text = text.Substring(startLinkIndex + match.Value.Length);
                }

                if (!string.IsNullOrEmpty(text))
                {
                    textBlock.Inlines.Add(text);
                }

                return textBlock;
            }
            catch (Exception ex)
            {
                // A failure is traced and falls back to a plain TextBlock holding whatever text is
                // left at that point.
                ex.Trace();

                return new TextBlock
                {
                    Text = text
                };
            }
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }

        private static void HyperlinkOnRequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Handled stops the Hyperlink from navigating on its own once the process has been
            // started.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
