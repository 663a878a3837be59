using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace UiPath.Bootstrapper.UI.Extensions
{
    /// <summary>
    /// Shows a message in a TextBlock with its light markup: &lt;b&gt;bold&lt;/b&gt;,
    /// &lt;a href="address"&gt;text&lt;/a&gt; and bare http(s) addresses become runs, bold runs
    /// and links that open in the browser.
    /// </summary>
    public static class TextBlockHyperlink
    {
        public static readonly DependencyProperty FormattedTextProperty = DependencyProperty.RegisterAttached(
            "FormattedText", typeof(string), typeof(TextBlockHyperlink), new PropertyMetadata(null, OnFormattedTextChanged));

        private static readonly Regex Markup = new Regex(
            @"<b>(?<bold>.*?)</b>|<a\s+href=""(?<href>[^""]*)""\s*>(?<link>.*?)</a>|(?<url>https?://[^\s<]+)",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static string GetFormattedText(DependencyObject element) => (string)element.GetValue(FormattedTextProperty);

        public static void SetFormattedText(DependencyObject element, string value) => element.SetValue(FormattedTextProperty, value);

        private static void OnFormattedTextChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            if (element is TextBlock textBlock)
            {
                textBlock.Inlines.Clear();
                foreach (var inline in Parse(e.NewValue as string))
                {
                    textBlock.Inlines.Add(inline);
                }
            }
        }

        internal static Inline[] Parse(string text)
        {
            var inlines = new System.Collections.Generic.List<Inline>();
            if (string.IsNullOrEmpty(text))
            {
                return inlines.ToArray();
            }

            var position = 0;
            foreach (Match match in Markup.Matches(text))
            {
                if (match.Index > position)
                {
                    inlines.Add(new Run(text.Substring(position, match.Index - position)));
                }

                if (match.Groups["bold"].Success)
                {
                    inlines.Add(new Bold(new Run(match.Groups["bold"].Value)));
                }
                else
                {
                    var address = match.Groups["href"].Success ? match.Groups["href"].Value : match.Groups["url"].Value;
                    var caption = match.Groups["link"].Success ? match.Groups["link"].Value : address;
                    inlines.Add(CreateLink(address, caption));
                }

                position = match.Index + match.Length;
            }

            if (position < text.Length)
            {
                inlines.Add(new Run(text.Substring(position)));
            }

            return inlines.ToArray();
        }

        private static Inline CreateLink(string address, string caption)
        {
            if (!Uri.TryCreate(address, UriKind.Absolute, out var uri))
            {
                return new Run(caption);
            }

            var link = new Hyperlink(new Run(caption)) { NavigateUri = uri };
            link.RequestNavigate += (s, e) =>
            {
                try
                {
                    Process.Start(e.Uri.AbsoluteUri);
                }
                catch (Exception)
                {
                    // A browser that can't be started leaves the dialog as it is.
                }
            };
            return link;
        }
    }
}
