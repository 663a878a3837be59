using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace UiPath.Shared.Activities.Design.Extensions
{
    /// <summary>
    /// WPF helpers of the designers: the descendants of a type in the visual tree, and a message with its light markup
    /// (&lt;b&gt;bold&lt;/b&gt;, &lt;a href="address"&gt;text&lt;/a&gt;, bare http(s) addresses) shown in a text block.
    /// </summary>
    internal static class VisualExtensions
    {
        private static readonly Regex Markup = new Regex(
            @"<b>(?<bold>.*?)</b>|<a\s+href=""(?<href>[^""]*)""\s*>(?<link>.*?)</a>|(?<url>https?://[^\s<]+)",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>The descendants of the type, depth first through the visual tree.</summary>
        public static IEnumerable<T> GetAllVisual<T>(this DependencyObject element) where T : DependencyObject
        {
            if (element is not Visual)
            {
                yield break;
            }

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                var child = VisualTreeHelper.GetChild(element, i);
                if (child is T match)
                {
                    yield return match;
                }

                foreach (var descendant in child.GetAllVisual<T>())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>Shows the message in the text block: bold runs, links that open in the browser, plain runs.</summary>
        public static void SetFormattedText(this TextBlock textBlock, string message)
        {
            textBlock.Inlines.Clear();
            if (string.IsNullOrEmpty(message))
            {
                return;
            }

            var position = 0;
            foreach (Match match in Markup.Matches(message))
            {
                if (match.Index > position)
                {
                    textBlock.Inlines.Add(new Run(message.Substring(position, match.Index - position)));
                }

                if (match.Groups["bold"].Success)
                {
                    textBlock.Inlines.Add(new Bold(new Run(match.Groups["bold"].Value)));
                }
                else
                {
                    var address = match.Groups["href"].Success ? match.Groups["href"].Value : match.Groups["url"].Value;
                    var caption = match.Groups["link"].Success ? match.Groups["link"].Value : address;
                    textBlock.Inlines.Add(CreateLink(address, caption));
                }

                position = match.Index + match.Length;
            }

            if (position < message.Length)
            {
                textBlock.Inlines.Add(new Run(message.Substring(position)));
            }
        }

        private static Inline CreateLink(string address, string caption)
        {
            if (!Uri.TryCreate(address, UriKind.Absolute, out var uri))
            {
                return new Run(caption);
            }

            var link = new Hyperlink(new Run(caption)) { NavigateUri = uri };
            link.RequestNavigate += (_, e) => Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            return link;
        }
    }
}
