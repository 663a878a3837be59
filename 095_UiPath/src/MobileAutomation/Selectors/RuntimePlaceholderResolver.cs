using System.Activities;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UiPath.MobileAutomation.Selectors
{
    /// <summary>
    /// Fills the {{name}} placeholders of a selector with the values of the workflow's variables and
    /// arguments of that name, as the step sees them.
    /// </summary>
    public class RuntimePlaceholderResolver
    {
        private static readonly Regex Placeholder = new Regex(@"\{\{\s*([^{}\s]+)\s*\}\}", RegexOptions.Compiled);

        private readonly ActivityContext _context;

        public RuntimePlaceholderResolver(ActivityContext context)
        {
            _context = context;
        }

        /// <summary>
        /// The text with each placeholder replaced; null when the text is null or a placeholder names
        /// no visible variable (those names are in <paramref name="missing"/>).
        /// </summary>
        public string ResolveProperties(string text, out IList<string> missing)
        {
            missing = new List<string>();
            if (text is null)
            {
                return null;
            }

            var dataContext = _context?.DataContext;
            var properties = dataContext?.GetProperties();
            var notFound = missing;
            var resolved = Placeholder.Replace(text, match =>
            {
                var property = properties?[match.Groups[1].Value];
                if (property is null)
                {
                    notFound.Add(match.Groups[1].Value);
                    return match.Value;
                }

                return property.GetValue(dataContext)?.ToString() ?? string.Empty;
            });

            return missing.Count == 0 ? resolved : null;
        }
    }
}
