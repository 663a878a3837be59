/*
 * Wraps one shared Ganss.Xss sanitizer that is set up once, at type initialisation, with fixed
 * allow-lists of tags, attributes and URL schemes. Sanitize passes input straight to that
 * instance.
 */
namespace UiPath.IdentityServer.Application.Helpers
{
    public static class HtmlSanitizer
    {
        private static Ganss.Xss.HtmlSanitizer _sanitizer;

        private static readonly string[] AllowedTags = new string[]
        {
            "h1", "h2", "h3", "h4", "h5", "h6", "p",
            "i", "strong", "strike", "br", "div", "span", "a", "img",
            "style"
        };

        private static readonly string[] AllowedAttributes = new[] { "style", "class", "href", "src", "width", "height", "target", "alt" };

        private static readonly string[] AllowedSchemes = new[] { "http", "https", "data" };

        static HtmlSanitizer()
        {
            // Library defaults stay for CSS properties, at-rules and URL attributes.
            _sanitizer = new Ganss.Xss.HtmlSanitizer();
            // Each allow-list is cleared before UnionWith, so these arrays replace the library's
            // defaults instead of adding to them. Tags, attributes and schemes outside them are
            // dropped from the output.
            _sanitizer.AllowedTags.Clear();
            _sanitizer.AllowedTags.UnionWith(AllowedTags);
            _sanitizer.AllowedSchemes.Clear();
            _sanitizer.AllowedSchemes.UnionWith(AllowedSchemes);
            _sanitizer.AllowedAttributes.Clear();
            _sanitizer.AllowedAttributes.UnionWith(AllowedAttributes);
        }

        public static string Sanitize(string htmlInput)
        {
            return _sanitizer.Sanitize(htmlInput);
        }
    }
}
