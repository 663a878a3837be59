using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace UiPath.Activities.System.Text
{
    public enum TextExtractOptions { BetweenStrings, Email, URLs, RegularExpression }

    /// <summary>Extracts texts between two strings, e-mail addresses, web addresses, or the text of an HTML document.</summary>
    public class ExtractText
    {
        private static readonly Regex EmailRegex = new Regex(@"[A-Za-z0-9._%+-]+@[A-Za-z0-9.-]+\.[A-Za-z]{2,}", RegexOptions.Compiled);
        private static readonly Regex UrlRegex = new Regex(@"\b(?:https?://|www\.)[^\s<>""']+", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex HtmlDropRegex = new Regex(@"<(script|style)\b[^>]*>.*?</\1\s*>|<!--.*?-->", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex HtmlBreakRegex = new Regex(@"<(br|/p|/div|/li|/tr|/h[1-6])\b[^>]*>", RegexOptions.Compiled | RegexOptions.IgnoreCase);
        private static readonly Regex HtmlTagRegex = new Regex(@"<[^>]+>", RegexOptions.Compiled);

        public static List<string> ExtractTextOccurrences(string input, string startingText, string endingText, bool ignoreDuplicates, bool matchCase)
        {
            var results = new List<string>();
            if (string.IsNullOrEmpty(input))
                return results;
            var comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            var position = 0;
            while (position <= input.Length)
            {
                var start = string.IsNullOrEmpty(startingText) ? position : input.IndexOf(startingText, position, comparison);
                if (start < 0)
                    break;
                start += startingText?.Length ?? 0;
                var end = string.IsNullOrEmpty(endingText) ? input.Length : input.IndexOf(endingText, start, comparison);
                if (end < 0)
                    break;
                results.Add(input.Substring(start, end - start));
                position = end + Math.Max(endingText?.Length ?? 0, 1);
                if (string.IsNullOrEmpty(endingText))
                    break;
            }
            return Distinct(results, ignoreDuplicates);
        }

        public static List<string> ExtractEmails(string input, bool ignoreDuplicates)
        {
            if (string.IsNullOrEmpty(input))
                return new List<string>();
            return Distinct(EmailRegex.Matches(input).Select(m => m.Value).ToList(), ignoreDuplicates);
        }

        /// <summary>Web addresses in the text; with baseUrlOnly, only their scheme and host.</summary>
        public static List<string> ExtractUrls(string input, bool baseUrlOnly, bool ignoreDuplicates)
        {
            if (string.IsNullOrEmpty(input))
                return new List<string>();
            var urls = UrlRegex.Matches(input).Select(m => m.Value.TrimEnd('.', ',', ';', ':', ')', ']', '!', '?'));
            if (baseUrlOnly)
            {
                urls = urls.Select(url =>
                {
                    var absolute = url.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + url : url;
                    if (!Uri.TryCreate(absolute, UriKind.Absolute, out var uri))
                        return url;
                    var host = uri.GetLeftPart(UriPartial.Authority);
                    return absolute == url ? host : host.Substring("http://".Length);
                });
            }
            return Distinct(urls.ToList(), ignoreDuplicates);
        }

        /// <summary>The readable text of an HTML document: scripts, styles and tags dropped, entities decoded, one line per block.</summary>
        public static string ExtractTextFromHTML(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;
            var text = HtmlDropRegex.Replace(html, string.Empty);
            text = HtmlBreakRegex.Replace(text, "\n");
            text = HtmlTagRegex.Replace(text, string.Empty);
            text = WebUtility.HtmlDecode(text);
            var lines = text.Split('\n')
                .Select(line => Regex.Replace(line, @"[ \t\r\f\v\u00A0]+", " ").Trim())
                .Where(line => line.Length > 0);
            return string.Join(Environment.NewLine, lines);
        }

        private static List<string> Distinct(List<string> values, bool ignoreDuplicates) => ignoreDuplicates ? values.Distinct().ToList() : values;
    }
}
