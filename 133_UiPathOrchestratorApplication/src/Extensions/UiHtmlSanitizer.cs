/*
 * Extension that reduces HTML to an allow-list: tags and attributes outside the sets below are
 * removed, and URL values may use only the http, https or data schemes. A new HtmlSanitizer is
 * built on each call from the shared static sets.
 */
using System.Collections.Generic;
using Ganss.Xss;

namespace UiPath.Orchestrator.Application.Extensions
{
    public static class UiHtmlSanitizer
    {
        /// <summary>
        /// These sets are shared by every call, so changing their contents changes all sanitizing.
        /// </summary>
        private static readonly HashSet<string> AllowedTags = new HashSet<string>()
        {
            "h1", "h2", "h3", "h4", "h5", "h6", "p", "i", "strong", "strike", "br", "div", "span", "a", "img", "style"
        };

        private static readonly HashSet<string> AllowedAttributes = new HashSet<string>()
        {
            "style", "class", "href", "src", "width", "height", "target", "alt"
        };

        private static readonly HashSet<string> AllowedSchemes = new HashSet<string>()
        {
            "http", "https", "data"
        };

        public static string Sanitize(this string htmlInput)
        {
            var sanitizer = new HtmlSanitizer(new HtmlSanitizerOptions
            {
                AllowedSchemes = AllowedSchemes,
                AllowedTags = AllowedTags,
                AllowedAttributes = AllowedAttributes
            });

            var sanitized = sanitizer.Sanitize(htmlInput);
            return sanitized;
        }
    }
}
