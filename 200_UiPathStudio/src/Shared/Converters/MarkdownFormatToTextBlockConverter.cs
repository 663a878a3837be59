/*
 * Renders a string containing links written as "[caption](target)" as a wrapping, focusable
 * TextBlock. Link parts become Hyperlinks and the other text becomes plain runs. Each regex match
 * is found in the text that remains, the text before the match is emitted, and the remaining text
 * is then cut after the match. sb collects only the visible text, meaning captions without
 * targets, and that text becomes the automation name. Clicking a link first offers the URI to the
 * DataContext's IHyperlinkHandler. If there is no handler or it returns false, the URI is opened
 * with the shell and a telemetry event is recorded. Any exception yields a plain TextBlock.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Shared.Utilities;
using UiPath.Studio.Analytics.Events;

namespace UiPath.Studio.Shared.Converters
{
    public class MarkdownFormatToTextBlockConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string sourceText = value as string;
            System.Text.StringBuilder sb = new System.Text.StringBuilder(sourceText);
            // Null or blank input gives an unstyled TextBlock with no automation name.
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
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Focusable = true
                };

                // Matches a caption with no nested brackets, one optional whitespace character,
                // then a target that runs up to the first ')'. For example, "see [docs] (help/x)"
                // matches "[docs] (help/x)".
                string pattern = @"\[([^\[\]]+)\]\s?\(([^)]+)\)";
                System.Text.RegularExpressions.Regex rx = new System.Text.RegularExpressions.Regex(pattern);

                var matchCollections = rx.Matches(sourceText);
                if (matchCollections == null || matchCollections.Count == 0)
                {
                    textBlock.Inlines.Add(sourceText);
                    // With no links, sb still holds the whole source text.
                    AutomationProperties.SetName(textBlock, sb.ToString());
                    return textBlock;
                }

                sb.Clear();
                foreach (System.Text.RegularExpressions.Match match in matchCollections)
                {
                    // The index is taken in the shortened remainder, not in the original string.
                    // For example, "Go [here](a) and [there](b)." becomes "Go ", link "here", "
                    // and ", link "there", then "." from the trailing step, and sb becomes "Go
                    // here and there.".
                    int index = sourceText.IndexOf(match.Value);
                    string beforeText = sourceText.Substring(0, index);
                    sb.Append(beforeText);
                    textBlock.Inlines.Add(beforeText);

                    string textPart = System.Text.RegularExpressions.Regex.Match(match.Value, @"\[.*\]").Value.Trim('[', ']');
                    string linkPart = System.Text.RegularExpressions.Regex.Match(match.Value, @"\(.*\)").Value.Trim('(', ')');
                    // A part that trims to nothing, such as the target "(()", drops the whole
                    // match: it is neither shown nor added to sb.
                    if (textPart.Length > 0 && linkPart.Length > 0)
                    {
                        Run hyperLinkText = new Run(textPart);
                        // If the resulting string is not an absolute URI, the Uri constructor
                        // throws and the outer catch returns the plain fallback for the whole
                        // text.
                        var uri = UrlHelper.GetHelpUrl(linkPart);
                        Hyperlink link = new Hyperlink(hyperLinkText)
                        {
                            NavigateUri = new Uri(uri)
                        };
                        link.RequestNavigate += (s, e) =>
                        {
                            try
                            {
                                var handler = textBlock.DataContext as IHyperlinkHandler;
                                if (handler == null || !handler.NavigateToUri(e.Uri, textPart))
                                {
                                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri));
                                    // Telemetry records the raw target as written, not the
                                    // resolved URI.
                                    Analytics.TelemetryProviderClient.Instance.TrackEvent(new HyperLinkClickEvent { Caption = textPart, Uri = linkPart });
                                }

                                // The event is marked handled only after navigation succeeds. An
                                // exception is logged and leaves the event unhandled.
                                e.Handled = true;
                            }
                            catch (Exception exception)
                            {
                                Trace.TraceError(exception.ToString());
                            }
                        };
                        textBlock.Inlines.Add(link);
                        sb.Append(textPart);
                    }
                    sourceText = sourceText.Substring(index + match.Value.Length);
                }

                // Adds the text after the last match.
                if (!string.IsNullOrEmpty(sourceText))
                {
                    textBlock.Inlines.Add(sourceText);
                    sb.Append(sourceText);
                }

                // Skips the name when the visible text is blank, for example when every match was
                // dropped.
                if (!string.IsNullOrWhiteSpace(sb?.ToString()))
                {
                    AutomationProperties.SetName(textBlock, sb.ToString());
                }

                return textBlock;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.ToString());
                // Uses the original value, because sourceText may already have been shortened.
                var text = value as string;
                var res = new TextBlock { Text = text };
                if (!string.IsNullOrWhiteSpace(text))
                {
                    AutomationProperties.SetName(res, text);
                    res.Focusable = true;
                }
                return res;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
